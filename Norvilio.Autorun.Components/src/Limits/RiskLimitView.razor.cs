/*
 * Authorized page at /limit for editing per-platform risk limits through two levels of tabs. The
 * platform tab chooses which RiskLimitSettings to fetch from the shared MatrixPoolState. The
 * second tab picks the common view, the lockout view or one weight level. Each reload fetches
 * Settings first and then derives WeightLevelSettings from it, so both match the current
 * PlatformId and WeightLevel.
 */
using System.Collections.Immutable;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Pool;
using Norvilio.SocialSdk;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Limits;

[Layout(typeof(Layouts.MainLayout))]
[Route("/limit")]
[Authorize]
public partial class RiskLimitView
{
    /// <summary>
    /// Six weight levels kept in a fixed order and shared by every instance.
    /// </summary>
    private static readonly MatrixAccountWeightLevel[] Levels =
    [
        MatrixAccountWeightLevel.Nick,
        MatrixAccountWeightLevel.Idle,
        MatrixAccountWeightLevel.Backup,
        MatrixAccountWeightLevel.Mute,
        MatrixAccountWeightLevel.Curfew,
        MatrixAccountWeightLevel.Rest,
    ];
    
    /// <summary>
    /// Starts as Unknown, so the first load uses Unknown's settings until a platform tab is chosen.
    /// </summary>
    private SocialPlatformId PlatformId = SocialPlatformId.Unknown;
    private IReadOnlyList<SocialPlatform> Platforms = [];

    protected override void OnInitialized()
    {
        // Only platforms the signed-in user subscribes to.
        Platforms = Auth.User.GetSubscribedPlatforms();
        
        // WeightLevel still holds the enum's default here, so the first level settings are for
        // that value.
        Settings = State.GetRiskLimitSettings(PlatformId);
        WeightLevelSettings = Settings.GetLimit(WeightLevel);
    }

    
    private string TabId = "common";
    private bool Common = true;
    private void PlatformTabChanged(string tab)
    {
        // A tab id that does not parse as a SocialPlatformId leaves the platform and both settings
        // objects unchanged.
        if (Enum.TryParse(tab, out SocialPlatformId platformId))
        {
            PlatformId = platformId;
            Settings = State.GetRiskLimitSettings(PlatformId);
            WeightLevelSettings = Settings.GetLimit(WeightLevel);
        }
    }

    private MatrixAccountWeightLevel WeightLevel;
    private bool Lockout;
    private void WeightLevelTabChanged(string tab)
    {
        // A blank tab id is ignored, so TabId keeps its previous value.
        if (string.IsNullOrWhiteSpace(tab))
        {
            return;
        }
        TabId = tab;
        // The common and lockout tabs only switch flags; the loaded settings stay as they are.
        if (tab == "common")
        {
            Common = true;
            Lockout = false;
        }
        else if (tab == "lockout")
        {
            Common = false;
            Lockout = true;
        }
        else
        {
            Common = false;
            Lockout = false;
            // Enum.Parse throws if the id is not a MatrixAccountWeightLevel; for example, "Mute"
            // sets WeightLevel to Mute and loads that level's limits.
            WeightLevel = Enum.Parse<MatrixAccountWeightLevel>(tab);
            
            Settings = State.GetRiskLimitSettings(PlatformId);
            WeightLevelSettings = Settings.GetLimit(WeightLevel);
        }
    }
    
    private RiskLimitSettings Settings = null!;
    private RiskLimitWeightLevelSettings WeightLevelSettings = null!;

    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private MatrixPoolState State { get; set; } = null!;
    [Inject] private AuthState Auth { get; set; } = null!;
    
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;
}
