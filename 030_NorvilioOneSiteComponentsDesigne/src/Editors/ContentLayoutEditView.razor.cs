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
        return Content.ColSpan switch
        {
            3 => GridColumnWidth.Quarter,
            4 => GridColumnWidth.Third,
            6 => GridColumnWidth.Half,
            8 => GridColumnWidth.TwoThirds,
            9 => GridColumnWidth.ThreeQuarters,
            _ => GridColumnWidth.Full,
        };
    }

    private void OnWidthChanged(GridColumnWidth value)
    {
        Width = value;
        Content.ColSpan = value switch
        {
            GridColumnWidth.Half => 6,
            GridColumnWidth.Third => 4,
            GridColumnWidth.Quarter => 3,
            GridColumnWidth.TwoThirds => 8,
            GridColumnWidth.ThreeQuarters => 9,
            _ => 12,
        };
    }
}
