/*
 * Uploads a new avatar with tags through the simulator, then refreshes the stored account from the
 * logged-in user the simulator reports.
 */
using Norvilio.SocialSdk.Unofficial;

namespace Norvilio.MatrixFramework.Automation;
// ReSharper disable once InconsistentNaming

public class SocialBrowserUpdateAvatarTask : SocialAccountBrowserTask
{
    private string _filename;
    private HashSet<string> _tags;

    public SocialBrowserUpdateAvatarTask(MatrixAccount account, string filename, HashSet<string> tags) : base(account)
    {
        _filename = filename;
        _tags = tags;
    }

    public override MatrixOperationType OperationType => MatrixOperationType.UpdatingAvatar;

    protected override async Task ExecuteAsync()
    {
        var simulator = await OpenSimulatorAsync().ConfigureAwait(false);
        await simulator.UpdateAvatarAsync(_filename, _tags, Cancellation).ConfigureAwait(false);
        // The user is read only after the upload finishes, so the stored account reflects the new
        // avatar. If UpdateAvatarAsync throws, no refresh happens.
        await UpdateAccountAsync(await simulator.GetLoginUserAsync(Cancellation).ConfigureAwait(false)).ConfigureAwait(false);
    }
}
