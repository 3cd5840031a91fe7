/*
 * Wraps each account operation in its matching task object and hands it to the account's TaskState
 * to run. Most of these methods return without doing anything when the account has no browser. The
 * insights refresh is gated on OmniId instead, and the profile update and Test queue their task
 * with no check.
 */
using Norvilio.MatrixFramework.Tasks;

namespace Norvilio.MatrixFramework.Automation;
// ReSharper disable once InconsistentNaming

public static class MatrixAccountTaskExtensions
{
    public static void ExecuteLoginTask(this MatrixAccount account, bool autoAuthorizeApi = false)
    {
        // An early return here gives the caller no signal that the login was skipped.
        if (account.Browser == null) return;
        account.State.TaskState.Execute(new SocialSimulateLoginTask(account, autoAuthorizeApi));
    }

    public static void ExecuteLoginStatusRefreshTask(this MatrixAccount account)
    {
        if (account.Browser == null) return;
        account.State.TaskState.Execute(new SocialSimulateLoginStatusRefreshTask(account));
    }

    public static void ExecuteSetNameTask(this MatrixAccount account, string name)
    {
        if (account.Browser == null) return;
        account.State.TaskState.Execute(new SocialSetNameTask(account, name));
    }


    /// <summary>
    /// There is no browser check here, so this task is queued even when Browser is null.
    /// </summary>
    public static void ExecuteUpdateProfileTask(this MatrixAccount account, string fullname, string firstname,
        string lastname, string bio)
    {
        account.State.TaskState.Execute(new SocialBrowserUpdateProfileTask(account, fullname, firstname, lastname,
            bio));
    }

    public static void ExecuteApiAuthorizeTask(this MatrixAccount account)
    {
        if (account.Browser == null) return;
        account.State.TaskState.Execute(new SocialSimulateApiAuthorizeTask(account));
    }

    public static void ExecuteInsightsRefreshTask(this MatrixAccount account)
    {
        // The gate is OmniId rather than the browser, because SocialInsightsRefreshTask works
        // through the omni account.
        if (account.OmniId == 0) return;
        account.State.TaskState.Execute(new SocialInsightsRefreshTask(account));
    }

    public static void Test(this MatrixAccount account)
    {
        account.State.TaskState.Execute(new TestTask(account));
    }
}
