/*
 * Blazor component code-behind that takes a weight level and the shared limit settings as
 * parameters, and sends every edit through Update, which changes the level and then calls
 * SaveAsync on those settings.
 */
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

    /// <summary>
    /// Applies one change to the level's limits and saves the platform's settings.
    /// </summary>
    private Task Update(RiskLimitWeightLevelSettings settings, Action<RiskLimitWeightLevelSettings> update)
    {
        // The edit runs before SaveAsync is called, and the save's task is returned so the caller
        // can await it.
        update(settings);
        return Settings.SaveAsync();
    }

    [Inject]
    private IStringLocalizer Localizer { get; set; }
}
