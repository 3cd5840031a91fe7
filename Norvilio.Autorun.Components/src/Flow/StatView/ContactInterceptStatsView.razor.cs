/*
 * Holds two category labels and the index of the selected one, starting at the first, next to the
 * flow, class and style passed in as parameters.
 */
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Flow.StatView;

public partial class ContactInterceptStatsView : ComponentBase
{
    string[] Categories = ["博主转化率", "类型转化率"];
    int CategoryIndex = 0;

    [Inject] IStringLocalizer Localizer { get; set; } = null!;

    [Parameter] public string Class { get; set; } = null!;
    [Parameter] public string Style { get; set; } = null!;
    [Parameter] public Autoflow Flow { get; set; } = null!;
}
