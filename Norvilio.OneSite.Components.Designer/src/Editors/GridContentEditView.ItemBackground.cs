/*
 * Part of the grid editor that applies a picked color to the edited content's item background,
 * clearing, creating or updating it.
 */
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Designer.Editors;

public partial class GridContentEditView : ComponentBase
{

    [Parameter]
    public GridContent Content { get; set; }

    void ItemBackgroundChanged(TailwindColor color)
    {
        // A null color removes the whole background, not just its color.
        if (color == null)
        {
            this.Content.ItemBackground = null;
            return;
        }
        // Reuses an existing background so its other settings survive a color change.
        this.Content.ItemBackground ??= new Background();
        this.Content.ItemBackground.Color = color;
        // The theme mode follows the color's darkness.
        this.Content.ItemBackground.ThemeMode = color.IsDark() ? BackgroundThemeMode.ManualDark : BackgroundThemeMode.ManualLight;
    }

    [Inject]
    IStringLocalizer Localizer { get; set; }
}
