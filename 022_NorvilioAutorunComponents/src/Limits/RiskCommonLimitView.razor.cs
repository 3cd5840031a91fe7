using static Norvilio.Components.SocialPlatformIcons;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Pool;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Limits;

public partial class RiskCommonLimitView
{
    [Parameter] public RiskLimitSettings Settings { get; set; } = null!;

    /// <summary>
    /// Only forwards the range to Settings; the menu shows Settings.Common.CollectInterval rather
    /// than keeping its own copy.
    /// </summary>
    private Task UpdateCollectInterval(IntegerRange range) => Settings.SetCommonCollectIntervalAsync(range);

    [Inject] private IDialogService DialogService { get; set; } = null!;
    
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;
}
