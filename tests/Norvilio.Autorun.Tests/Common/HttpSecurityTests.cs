using Welrevel.Extensions.Http;

namespace Norvilio.Autorun.Tests.Common;

public class HttpSecurityTests
{
    [Fact]
    public void SignatureVerifiesOnlyTheSamePayloadKeyAndTime()
    {
        var key = "k1"u8.ToArray();
        var signature = XSignatureHelper.Sign("{\"a\":1}", "k1", 1700000000);
        Assert.True(XSignatureHelper.Verify("{\"a\":1}", key, signature, 1700000000));
        Assert.False(XSignatureHelper.Verify("{\"a\":2}", key, signature, 1700000000));
        Assert.False(XSignatureHelper.Verify("{\"a\":1}", "k2"u8.ToArray(), signature, 1700000000));
        Assert.False(XSignatureHelper.Verify("{\"a\":1}", key, signature, 1700000001));
        Assert.False(XSignatureHelper.Verify("{\"a\":1}", key, "not*base64"));
    }

    [Fact]
    public void EncryptionRoundTripsWithItsKeyAndSaltsEachCipher()
    {
        var cipher = XEncryptHelper.Encrypt("账号 secret", "key");
        Assert.NotEqual(cipher, XEncryptHelper.Encrypt("账号 secret", "key"));
        Assert.Equal("账号 secret", XEncryptHelper.Decrypt(cipher, "key"));
        Assert.NotEqual("账号 secret", XEncryptHelper.Decrypt(cipher, "other"));
        Assert.Equal("x", XEncryptHelper.Decrypt(XEncryptHelper.Encrypt("x")));
        Assert.Throws<ArgumentException>(() => XEncryptHelper.Decrypt("AAAA", "key"));
    }
}
