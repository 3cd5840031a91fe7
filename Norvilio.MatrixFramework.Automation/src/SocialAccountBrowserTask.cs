/*
 * Lets a browser-based account task act as an ISimulationContext, so a platform simulator resolved
 * from the service container can drive it. Each context member forwards to the task's browser,
 * simulator, localizer, tracer, services or account data. Private helpers read the logged-in user
 * from the current page's HTML and fall back to a cookie-based API lookup when the page yields
 * none. Other helpers pick the store-idc cookie from the account's cookie cache and read a value
 * from the page's localStorage.
 */
using Norvilio.MatrixFramework.Tasks;
using Norvilio.SocialSdk.Automation;
using Norvilio.SocialSdk.Unofficial;
using Microsoft.Extensions.DependencyInjection;
using Welrevel.Results;
using System.Linq;

namespace Norvilio.MatrixFramework.Automation;
// ReSharper disable once InconsistentNaming

public abstract partial class SocialAccountBrowserTask : MatrixAccountBrowserTask, ISimulationContext
{
    Dictionary<string, string> ISimulationContext.ExtensionData => Account.ExtensionData;

    void ISimulationContext.Screenshot()
    {
        Browser.Screenshot();
    }

    Task ISimulationContext.ScreenshotAsync(CancellationToken cancellationToken)
    {
        return Browser.ScreenshotAsync(cancellationToken: cancellationToken);
    }

    Lantern.AsService.BrowserSimulator? ISimulationContext.Browser => Simulator;

    Microsoft.Extensions.Localization.IStringLocalizer? ISimulationContext.Localizer => Localizer;

    Norvilio.Tracer.ITraceLogger? ISimulationContext.Tracer => Tracer;

    /// <summary>
    /// A new credential is built on each read, so it always carries the account's current username,
    /// password and two-factor code.
    /// </summary>
    SimulationAccountCredential? ISimulationContext.AccountCredential => new SimulationAccountCredential
    {
        RawId = Account.RawId,
        Username = Account.Username,
        Password = Account.Password,
        TwoFactorCode = Account.TwoFactorCode,
    };


    protected SocialAccountBrowserTask(MatrixAccount account) : base(account)
    {
    }

    /// <summary>
    /// The factory is resolved on every call, and GetRequiredService throws if none is registered.
    /// The simulator is chosen by platform id and receives this task as its context.
    /// </summary>
    protected ISocialSimulator CreateSimulator()
    {
        return Services.GetRequiredService<ISocialSimulatorFactory>()
            .Create(Account.Platform.Id, this);
    }

    /// <summary>
    /// Returns null when the HTML, the page parse, the cookie load or the API call fails. When the
    /// parse succeeds but finds no user, it retries through the API with the account's cookie.
    /// </summary>
    private async Task<Norvilio.SocialSdk.Unofficial.UnofficialUserInfo?> GetUserInfoAsync(
        IUnofficialApiClient api)
    {
        var outerHtml = await (await TryOpenBrowserAsync().ConfigureAwait(false))
            .GetOuterHtmlAsync("html", Cancellation)
            .ConfigureAwait(false);
        // With no HTML there is nothing to parse and no language to set, so the method stops here.
        if (outerHtml == null)
        {
            return null;
        }

        Result<Norvilio.SocialSdk.Unofficial.UnofficialUserInfo, UnofficialApiError> result = api
            .ExtractUserInfoFromPageContent(outerHtml, throwOnError: false);
        if (!result.IsOk)
        {
            // 解析出错，网页缓存时间过久
            return null;
        }

        var info = result.Value;
        // 网页cookie更新较快
        await Account.TryUpdateCookieAsync(Cancellation).ConfigureAwait(false);
        if (info == null)
        {
            // cookie过期
            // 该模式暂时无法找到用户标识，重新获取登录cookie
            if (api.Cookie == null)
            {
                // A cookie already on the client is reused as is; only a missing one is loaded
                // from the account.
                var cookieString = await Account.GetCookiesAsStringAsync(Cancellation).ConfigureAwait(false);
                if (cookieString == null)
                {
                    return null;
                }

                api.SetCookie(cookieString);
            }


            result = await api.GetUserInfoAsync(Cancellation).ConfigureAwait(false);
            if (!result.IsOk)
            {
                // 查询出错，cookie可能过期
                return null;
            }

            info = result.Value;
        }

        // The language is set from the same HTML on both the page path and the API path, but never
        // on an early-return path.
        await SetLanuageAsync(api, outerHtml).ConfigureAwait(false);
        return info;
    }

    private async Task<MatrixCookie?> GetStoreIdcCookieAsync()
    {
        // 筛选 store-idc
        var cookies = await Account.GetCookiesCacheAsync(Cancellation).ConfigureAwait(false);

        // The name match is ordinal and case-sensitive, and the first match wins. A null cache
        // yields null.
        var idcCookie = cookies?.FirstOrDefault(x => string.Equals(x.Name, "store-idc"));
        return idcCookie;
    }


    /// <summary>
    /// Returns null when no simulator exists. Otherwise the script runs in the page, and getItem
    /// yields null for an absent key.
    /// </summary>
    private Task<string?> GetTikTokWebIdFromLocalStroageAsync()
    {
        if (Simulator == null)
        {
            return Task.FromResult<string?>(null);
        }

        return Simulator.EvaluateAsync<string?>($"localStorage.getItem('ttwid')");
    }


    IServiceProvider? ISimulationContext.Services => Services;
}
