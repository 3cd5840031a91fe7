using Norvilio.MatrixFramework.Business;

namespace Norvilio.MatrixFramework.Flow;

public static partial class DisplayTextExtensions
{
    /// <summary>
    /// Whom a flow of the business searches and filters first: peers (B2C, whose followers are
    /// the consumers) or the customers themselves (B2B).
    /// </summary>
    public static string ToBusinessContactDisplayText(this BusinessType type) => type == BusinessType.B2C ? "同行" : "客户";

    private static readonly (AutoflowNodeKind Kind, string Code, string Text)[] Nodes =
    [
        (AutoflowNodeKind.ContactSearch, "S", "搜索"), (AutoflowNodeKind.BusinessFilter, "F", "筛选"), (AutoflowNodeKind.BusinessIntercept, "I", "截流"),
        (AutoflowNodeKind.ConsumerFilter, "C", "客户筛选"), (AutoflowNodeKind.Touch, "T", "触达"), (AutoflowNodeKind.GroupSearch, "GS", "小组搜索"),
        (AutoflowNodeKind.GroupFilter, "GF", "小组筛选"), (AutoflowNodeKind.GroupIntercept, "GI", "小组截流"),
    ];

    public static string ToDisplayText(this AutoflowNodeKind kind)
        => string.Join(" → ", Nodes.Where(x => kind.HasFlag(x.Kind)).Select(x => x.Text));

    /// <summary>The nodes as short letters, e.g. "S-F-I-C-T".</summary>
    public static string ToDisplayCode(this AutoflowNodeKind kind)
        => string.Join("-", Nodes.Where(x => kind.HasFlag(x.Kind)).Select(x => x.Code));

    /// <summary>The nodes with whom they work on: peers or customers by the business type.</summary>
    public static string ToDisplayFullText(this AutoflowNodeKind kind, BusinessType type)
        => string.Join(" → ", Nodes.Where(x => kind.HasFlag(x.Kind)).Select(x => x.Kind switch
        {
            AutoflowNodeKind.BusinessFilter or AutoflowNodeKind.BusinessIntercept => type.ToBusinessContactDisplayText() + x.Text,
            _ => x.Text,
        }));

    public static string ToDisplayText(this FilterStatus status) => status switch
    {
        FilterStatus.None => "待筛选",
        FilterStatus.Review => "待审核",
        FilterStatus.Allow => "通过",
        FilterStatus.Deny => "拒绝",
        FilterStatus.Filtering => "筛选中",
        _ => "全部",
    };

    public static string ToDisplayText(this bool value) => value ? "是" : "否";
}
