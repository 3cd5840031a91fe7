namespace Norvilio.MatrixFramework.Business;

/// <summary>
/// A business of the user (kept in the matrix database); flows and posting work for one.
/// </summary>
public class BusinessScope
{
    public long Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public BusinessType BusinessType { get; set; }
}
