using Norvilio.SocialSdk;

namespace Norvilio.MatrixFramework.Flow;

// The texts of the data views (contacts, targets, risk records).
public static partial class DisplayTextExtensions
{
    public static string ToDisplayText(this FilterDeniedReason reason) => reason switch
    {
        FilterDeniedReason.LowMatchScore => "匹配度低",
        FilterDeniedReason.MarkAsNotTargetGroup => "标记为非目标",
        FilterDeniedReason.RuleMismatch => "不符合筛选条件",
        _ => "",
    };

    public static string ToDisplayText(this TouchStatus status) => status switch
    {
        TouchStatus.Succeeded => "成功",
        TouchStatus.Failed => "失败",
        TouchStatus.Skipped => "跳过",
        _ => "",
    };

    public static string ToDisplayText(this TouchErrorCode code) => code switch
    {
        TouchErrorCode.CannotMessage => "无法私信",
        TouchErrorCode.RateLimited => "操作被限流",
        TouchErrorCode.AccountUnavailable => "账号不可用",
        TouchErrorCode.Unknown => "未知错误",
        _ => "",
    };

    public static string ToDisplayText(this bool? value) => value is { } v ? v.ToDisplayText() : "";

    public static string ToDisplayText(this Gender? gender) => gender switch
    {
        Gender.Male => "男",
        Gender.Female => "女",
        _ => "",
    };

    /// <summary>Full years from the birthday to today; null when unknown.</summary>
    public static int? ToAge(this DateOnly? birthday)
    {
        if (birthday is not { } b)
            return null;
        var today = DateOnly.FromDateTime(DateTime.Today);
        return today.Year - b.Year - (today < b.AddYears(today.Year - b.Year) ? 1 : 0);
    }
}

public static class StyleExtensions
{
    public static string GetColorStyle(this FilterStatus status) => status switch
    {
        FilterStatus.Allow => "color:var(--color-success)",
        FilterStatus.Deny => "color:var(--color-error)",
        FilterStatus.Review or FilterStatus.Filtering => "color:var(--color-accent)",
        _ => "color:var(--color-muted)",
    };
}
