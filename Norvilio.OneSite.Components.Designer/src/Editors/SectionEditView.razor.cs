/*
 * Edits a section's background through a tri-state dark setting, a color and two overlay toggles,
 * writing each change straight into Section.Background. OnParametersSet copies the background into
 * local fields for the controls, and each change handler updates its field and the section
 * together. The theme mode tracks the color: a manual light or dark choice wins, otherwise the
 * mode follows the color's darkness, or falls back to Inherit when there is no color.
 */
using Norvilio.OneSite.Components.Designer.Shared;
using Norvilio.OneSite;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Designer.Editors;

public partial class SectionEditView : ComponentBase
{
    [CascadingParameter] public RenderState RenderState { get; set; } = default!;

    [Inject] private IStringLocalizer Localizer { get; set; } = default!;
    [Parameter] public Section Section { get; set; }
    private bool IsAddColorOverlay = false;
    private bool IsAddGridOverlay = false;

    private BackgroundThemeMode ThemeMode = BackgroundThemeMode.Inherit;

    /// <summary>
    /// Null means automatic, while true and false map to ManualDark and ManualLight, matching the
    /// switch in OnParametersSet.
    /// </summary>
    private bool? IsDark = null;

    protected override void OnParametersSet()
    {
        // These fields are re-read on every parameter set, so the controls reflect the section the
        // parent passes in.
        ThemeMode = this.Section.Background.ThemeMode;
        IsAddColorOverlay = this.Section.Background.OverlayLayers.Contains(BackgroundOverlay.BlobOverlay);
        IsAddGridOverlay = this.Section.Background.OverlayLayers.Contains(BackgroundOverlay.GridOverlay);
        IsDark = this.Section.Background.ThemeMode switch
        {
            BackgroundThemeMode.ManualLight => false,
            BackgroundThemeMode.ManualDark => true,
            _ => null,
        };
    }

    private void IsDarkChanged(bool? isDark)
    {
        // Returns early when the value is unchanged, so a repeated selection does not recompute
        // the mode.
        if (IsDark != isDark)
        {
            IsDark = isDark;
            if (IsDark is null)
            {
                // For example, switching to automatic with a dark color gives AutoDark, and with
                // no color it gives Inherit.
                if (Section.Background.Color is null)
                {
                    Section.Background.ThemeMode = BackgroundThemeMode.Inherit;
                }
                else
                {
                    Section.Background.ThemeMode = Section.Background.Color.IsDark() ? BackgroundThemeMode.AutoDark : BackgroundThemeMode.AutoLight;
                }
            }
            else
            {
                Section.Background.ThemeMode = IsDark ?? false ? BackgroundThemeMode.ManualDark : BackgroundThemeMode.ManualLight;
            }
        }
    }

    void BackgroundColorChanged(TailwindColor value)
    {
        Section.Background.Color = value;
        // A manual choice survives a color change, and only automatic or inherited modes are
        // recomputed from the new color.
        if (Section.Background.ThemeMode != BackgroundThemeMode.ManualDark && Section.Background.ThemeMode != BackgroundThemeMode.ManualLight)
        {
            if (value is null)
            {
                Section.Background.ThemeMode = BackgroundThemeMode.Inherit;
            }
            else
            {
                Section.Background.ThemeMode = value.IsDark() ? BackgroundThemeMode.AutoDark : BackgroundThemeMode.AutoLight;
            }
        }
    }

    void ColorOverlayChanged(bool value)
    {
        IsAddColorOverlay = value;
        // The field and OverlayLayers change together, so the toggle and the stored layers agree.
        if (value)
        {
            Section.Background.OverlayLayers.Add(BackgroundOverlay.BlobOverlay);
        }
        else
        {
            Section.Background.OverlayLayers.Remove(BackgroundOverlay.BlobOverlay);
        }
    }

    void GridOverlayChanged(bool value)
    {
        IsAddGridOverlay = value;
        if (value)
        {
            Section.Background.OverlayLayers.Add(BackgroundOverlay.GridOverlay);
        }
        else
        {
            Section.Background.OverlayLayers.Remove(BackgroundOverlay.GridOverlay);
        }
    }
}
