/*
 * Code-behind for a menu that picks one PostPublishMode, two-way bound through Value and
 * ValueChanged, with flags to hide or disable the text, image and video choices. On first
 * initialization, a starting mode whose choice is hidden or disabled falls back to Default and the
 * parent is told. Set handles item toggles, and OnParametersSet keeps ModifyValue in step with
 * whatever the parent passes in.
 */
using Norvilio.AI;
using Norvilio.Autorun.Matrix.Accounts;
using Norvilio.Autorun.Matrix.Generation.Topics;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Posting;
using Norvilio.MatrixFramework.Posting.Stores;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Automation;
using Norvilio.SocialSdk.Unofficial;
using Lantern;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Publish
{
public partial class PlatformPublishOptionsMenu
{
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;

    [Parameter] public string? Class { get; set; }
    [Parameter] public string? Style { get; set; }
    [Parameter] public PostPublishMode Value { get; set; }
    [Parameter] public EventCallback<PostPublishMode> ValueChanged { get; set; }

    [Parameter] public bool Disabled { get; set; } = false;
    [Parameter] public bool DisableText { get; set; } = false;
    [Parameter] public bool DisableImage { get; set; } = false;
    [Parameter] public bool DisableVideo { get; set; } = false;
    [Parameter] public bool HideText { get; set; } = false;
    [Parameter] public bool HideImage { get; set; } = false;
    [Parameter] public bool HideVideo { get; set; } = false;

    private Microsoft.FluentUI.AspNetCore.Components.FluentMenu Menu = null!;
    /// <summary>
    /// Working copy of the mode, written by Set and OnParametersSet to mirror Value.
    /// </summary>
    private PostPublishMode ModifyValue = PostPublishMode.Default;

    /// <summary>
    /// Runs once, so a mode that only later becomes hidden or disabled is not reset here.
    /// </summary>
    protected override void OnInitialized()
    {
        if (Value == PostPublishMode.VideoOnly)
        {
            if (this.HideVideo || this.DisableVideo)
            {
                this.Value = PostPublishMode.Default;
                // The callback is not awaited because OnInitialized is synchronous; the local
                // Value is already Default either way.
                _ = this.ValueChanged.InvokeAsync(this.Value);
            }
            // Each branch returns, so at most one mode is checked; Default and any other mode pass
            // through unchanged.
            return;
        }
        if (Value == PostPublishMode.ImageOnly)
        {
            if (this.HideImage || this.DisableImage)
            {
                this.Value = PostPublishMode.Default;
                _ = this.ValueChanged.InvokeAsync(this.Value);
            }
            return;
        }
        if (Value == PostPublishMode.TextOnly)
        {
            if (this.HideText || this.DisableText)
            {
                this.Value = PostPublishMode.Default;
                _ = this.ValueChanged.InvokeAsync(this.Value);
            }
            return;
        }
    }
    /// <summary>
    /// Checking an item picks its mode; unchecking the picked one goes back to not posting.
    /// </summary>
    private Task Set(PostPublishMode mode, bool isChecked)
    {
        // For example, Set(ImageOnly, true) gives ImageOnly, and Set(ImageOnly, false) gives
        // Default whatever mode was set before.
        Value = isChecked ? mode : PostPublishMode.Default;
        ModifyValue = Value;
        return ValueChanged.InvokeAsync(Value);
    }

    protected override void OnParametersSet()
    {
        // Runs after each parameter update from the parent, so an outside change to Value
        // overwrites any earlier value set by Set.
        this.ModifyValue = Value;
    }
}
}
