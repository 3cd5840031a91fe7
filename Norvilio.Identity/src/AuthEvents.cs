namespace Norvilio.Identity;

public class AuthSignedInEvent(string? returnUrl)
{
    public string? ReturnUrl { get; } = returnUrl;
}

public class AuthSignedOutEvent
{
    public static readonly AuthSignedOutEvent Default = new();
}
