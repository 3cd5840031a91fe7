/*
 * Pushes full name, first name, last name and bio to the platform through the simulator. It then
 * reloads the logged-in user so the stored account matches the edit.
 */
namespace Norvilio.MatrixFramework.Automation;
// ReSharper disable once InconsistentNaming

public class SocialBrowserUpdateProfileTask : SocialAccountBrowserTask
{
    private string _fullname;
    private string _firstName;
    private string _lastName;
    private string _bio;

    /// <summary>
    /// Any of these may arrive null; SocialSetNameTask passes null for everything except the full
    /// name.
    /// </summary>
    public SocialBrowserUpdateProfileTask(MatrixAccount account, string fullname, string firstName, string lastName,
        string bio) : base(account)
    {
        this._fullname = fullname;
        this._firstName = firstName;
        this._lastName = lastName;
        this._bio = bio;
    }

    public override MatrixOperationType OperationType => MatrixOperationType.EditingProfile;

    protected override async Task ExecuteAsync()
    {
        var simulator = await OpenSimulatorAsync().ConfigureAwait(false);
        await simulator.UpdateProfileAsync(_fullname, _firstName, _lastName, _bio, Cancellation).ConfigureAwait(false);
        // This refresh runs only if UpdateProfileAsync completed without throwing.
        await UpdateAccountAsync(await simulator.GetLoginUserAsync(Cancellation).ConfigureAwait(false)).ConfigureAwait(false);
    }
}
