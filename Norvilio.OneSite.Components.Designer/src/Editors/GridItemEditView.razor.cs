/*
 * Edits a grid item's title, subtitle and description in the language given by the cascading
 * render state. Parameter updates copy the three texts for that language into local fields. Each
 * change handler normalizes the input, updates its field and writes the value back into the item's
 * localized text for the current language.
 */
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Designer.Editors;

public partial class GridItemEditView : ComponentBase
{
    private string Title;

    private string Subtitle;

    private string Description;

    [Parameter]
    public GridItem Item { get; set; }
    [CascadingParameter]
    public RenderState RenderState { get; set; }

    protected override void OnParametersSet()
    {
        // A text the item lacks leaves its field null instead of throwing.
        this.Title = this.Item.Title?.Get(this.RenderState.Language);
        this.Subtitle = this.Item.Subtitle?.Get(this.RenderState.Language);
        this.Description = this.Item.Description?.Get(this.RenderState.Language);
    }

    private void TitleChanged(string value)
    {
        // Blank input such as "   " is stored as null, and " Hi " is stored as "Hi".
        if (string.IsNullOrWhiteSpace(value))
        {
            value = null;
        }
        value = value?.Trim();

        this.Title = value;

        // Creates the text object before indexing it, so an item with no title yet can still be
        // edited.
        this.Item.Title ??= new LocalizationText();
        this.Item.Title[this.RenderState.Language] = value;
    }

    private void SubtitleChanged(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            value = null;
        }
        value = value?.Trim();

        this.Subtitle = value;
        this.Item.Subtitle ??= new LocalizationText();
        this.Item.Subtitle[this.RenderState.Language] = value;
    }
    private void DescriptionChanged(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            value = null;
        }
        value = value?.Trim();

        this.Description = value;
        this.Item.Description ??= new LocalizationText();
        this.Item.Description[this.RenderState.Language] = value;
    }
    [Inject]
    IStringLocalizer Localizer { get; set; }
}
