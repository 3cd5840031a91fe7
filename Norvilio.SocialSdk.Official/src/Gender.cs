namespace Norvilio.SocialSdk;

public enum Gender
{
    Unknown,
    Male,
    Female,
}
