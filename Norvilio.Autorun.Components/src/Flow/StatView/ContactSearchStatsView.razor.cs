/*
 * Declares the styling and flow parameters, an injected localizer, and a fixed set of four
 * category labels with a zero-based index into them for a contact-search statistics view.
 */
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Flow.StatView;

public partial class ContactSearchStatsView
{
    [Parameter]
    public string? Class { get; set; }
    [Parameter]
    public string? Style { get; set; }
    [Parameter]
    public Autoflow Flow { get; set; } = null!;
    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;
    private string[] Categories = ["关键词转化率", "类型转化率", "按搜索语言统计", "按搜索地区统计"];
    /// <summary>
    /// Starts at 0, the first entry of Categories.
    /// </summary>
    private int CategoryIndex = 0;
}
