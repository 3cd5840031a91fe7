/*
 * Converts a section's column span into a named width for the editor and back again, with
 * Content.ColSpan counted in twelfths of a row.
 */
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Designer.Editors;

public partial class ContentLayoutEditView : ComponentBase
{
    [Parameter] public SectionContent Content { get; set; } = null!;
    [Parameter] public string? Class { get; set; }
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;
    private GridColumnWidth Width;

    private GridColumnWidth GetWidth()
    {
        // Only spans 3, 4, 6, 8 and 9 map to a fraction. Any other span, for example 5 or 12,
        // reads as Full.
        return Content.ColSpan switch
        {
            3 => GridColumnWidth.OneFourth,
            4 => GridColumnWidth.OneThird,
            6 => GridColumnWidth.OneHalf,
            8 => GridColumnWidth.TwoThirds,
            9 => GridColumnWidth.ThreeFourths,
            _ => GridColumnWidth.Full,
        };
    }

    private void OnWidthChanged(GridColumnWidth value)
    {
        Width = value;
        // Stores the span that GetWidth maps back to the chosen value, for example TwoThirds gives
        // 8. Full and any unlisted value store 12.
        Content.ColSpan = (byte)(value switch
        {
            GridColumnWidth.OneHalf => 6,
            GridColumnWidth.OneThird => 4,
            GridColumnWidth.OneFourth => 3,
            GridColumnWidth.TwoThirds => 8,
            GridColumnWidth.ThreeFourths => 9,
            _ => 12,
        });
    }
}
