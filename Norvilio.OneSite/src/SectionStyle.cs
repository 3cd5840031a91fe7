namespace Norvilio.OneSite;

public enum SectionStyle : byte
{
    /// <summary>
    /// Fluid style with no border and shadow, section width fixed to screen width
    /// </summary>
    Fluid,

    Card,
}
