namespace Norvilio.OneSite;

public enum ButtonStyle
{
    /// <summary>
    /// Text color link without background color
    /// </summary>
    Link,

    /// <summary>
    /// Background color with text color button
    /// </summary>
    Button,
}
