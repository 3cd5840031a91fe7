using Norvilio.MatrixFramework.Components.Accounts;
using Norvilio.SocialSdk;

namespace Norvilio.Autorun.Tests.Matrix;

public class AccountImportTests
{
    [Fact]
    public void EachLineIsAnAccountOfThePlatformWithItsPasswordAndTwoFactorCode()
    {
        var accounts = AccountImportDialog.Parse(SocialPlatform.X, "alice----pw1----2fa\r\n\r\n bob\tpw2 \ncarol,pw3");

        Assert.Equal([("alice", "pw1", "2fa"), ("bob", "pw2", null), ("carol", "pw3", null)],
            accounts.Select(x => (x.Username, x.Password, x.TwoFactorCode)));
        Assert.All(accounts, x => Assert.Same(SocialPlatform.X, x.Platform));
    }
}
