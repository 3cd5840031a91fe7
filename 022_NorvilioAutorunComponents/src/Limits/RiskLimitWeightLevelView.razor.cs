using Norvilio.Autorun.Components.Shared;
using Norvilio.MatrixFramework.Pool;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Limits;

public partial class RiskLimitWeightLevelView
{
    [Parameter]
    public RiskLimitWeightLevelSettings WeightLevelSettings { get; set; }
    [Parameter]
    public RiskLimitSettings Settings { get; set; }

    [Inject]
    private IStringLocalizer Localizer { get; set; }
}
