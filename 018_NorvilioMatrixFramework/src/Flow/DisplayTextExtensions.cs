using Norvilio.MatrixFramework.Business;

namespace Norvilio.MatrixFramework.Flow;

public static class DisplayTextExtensions
{
    /// <summary>
    /// Whom a flow of the business searches and filters first: peers (B2C, whose followers are
    /// the consumers) or the customers themselves (B2B).
    /// </summary>
    public static string ToBusinessContactDisplayText(this BusinessType type) => type == BusinessType.B2C ? "同行" : "客户";
}
