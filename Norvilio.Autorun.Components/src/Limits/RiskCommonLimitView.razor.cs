/*
 * Backs a settings panel for one platform's shared risk limits. The parent supplies the
 * RiskLimitSettings, the collect-interval editor writes its new range straight through it, and the
 * reset runs only after the user accepts a danger-styled confirmation dialog.
 */
using static Norvilio.Components.SocialPlatformIcons;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Pool;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Components.Dialogs;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;

namespace Norvilio.Autorun.Components.Limits;

public partial class RiskCommonLimitView
{
    /// <summary>
    /// Set by the parent; every handler here dereferences it without a null check.
    /// </summary>
    [Parameter] public RiskLimitSettings Settings { get; set; } = null!;

    /// <summary>
    /// No checking happens here: the range goes directly to the async setter, and its task is
    /// returned for the caller to await.
    /// </summary>
    private Task UpdateCollectInterval(IntegerRange range) => Settings.SetCommonCollectIntervalAsync(range);

    /// <summary>
    /// Asks first, then puts this platform's limits back to their defaults (the account lists stay).
    /// </summary>
    private Task Reset() => DialogService.ConfirmAsync("重置配置", new()
    {
        Action = () => Settings.ResetAsync(),
        ConfirmLabel = "重置配置",
        ConfirmIcon = new Icons.Regular.Size20.ArrowReset(),
        Description = $"将 {Settings.PlatformId} 风控、限速配置还原为系统默认，但不包括可用账号",
        Danger = true,
    });

    /// <summary>
    /// Injected by the framework; Reset needs it to show the confirmation.
    /// </summary>
    [Inject] private IDialogService DialogService { get; set; } = null!;
    
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;
}
