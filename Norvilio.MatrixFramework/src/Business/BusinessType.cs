namespace Norvilio.MatrixFramework.Business;

/// <summary>
/// Whom a business reaches: consumers (B2C) or businesses (B2B). Shown by its name as the badge of
/// a business and of its flows.
/// </summary>
public enum BusinessType
{
    B2C,
    B2B
}
