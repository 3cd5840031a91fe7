/*
 * Edits a header content block in the current render language. Title, subtitle and description are
 * loaded from Content's per-language values into local fields whenever parameters are set. Each
 * change handler writes the cleaned text to its field and to Content. Button settings wait in
 * local fields until AddButton appends a button to Content.Buttons.
 */
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using FluentIcons = Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16;
using NorvilioButton = Norvilio.OneSite.Button;

namespace Norvilio.OneSite.Components.Designer.Editors;

public partial class HeaderContentEditView
{
    private string? Title { get; set; }
    private string? Subtitle { get; set; }
    private string? Description { get; set; }
    private string? ButtonText { get; set; }
    private string? ButtonLink { get; set; }
    /// <summary>
    /// Unlike text and link, this and ButtonPrimaryColor are kept after AddButton, so the next
    /// button reuses the same style and color.
    /// </summary>
    private ButtonStyle ButtonStyle { get; set; }
    private bool ButtonPrimaryColor { get; set; }
    [Inject] private IStringLocalizer Localizer { get; set; }
    [Parameter] public HeaderContent Content { get; set; }
    [CascadingParameter] public RenderState RenderState { get; set; }

    /// <summary>
    /// Runs on each parameter update, so a language change reloads all three texts; an absent map
    /// yields null.
    /// </summary>
    protected override void OnParametersSet()
    {
        Title = Content.Title?.Get(RenderState.Language);
        Subtitle = Content.Subtitle?.Get(RenderState.Language);
        Description = Content.Description?.Get(RenderState.Language);
    }

    private void TitleChanged(string value)
    {
        // Blank input is stored as null and other input is trimmed: "  Hi " becomes "Hi".
        if (string.IsNullOrWhiteSpace(value)) value = null;
        value = value?.Trim();
        Title = value;
        // The map is created on the first edit so the entry for the current language can be set.
        Content.Title ??= [];
        Content.Title[RenderState.Language] = value;
    }

    private void SubtitleChanged(string value)
    {
        if (string.IsNullOrWhiteSpace(value)) value = null;
        value = value?.Trim();
        Subtitle = value;
        Content.Subtitle ??= [];
        Content.Subtitle[RenderState.Language] = value;
    }

    private void DescriptionChanged(string value)
    {
        if (string.IsNullOrWhiteSpace(value)) value = null;
        value = value?.Trim();
        Description = value;
        Content.Description ??= [];
        Content.Description[RenderState.Language] = value;
    }


    private void Remove(NorvilioButton item)
    {
        Content.Buttons.Remove(item);
    }

    /// <summary>
    /// Each new button opens in a new tab.
    /// </summary>
    private void AddButton()
    {
        NorvilioButton? button = new NorvilioButton()
        {
            OpenInNewTab = true,
            Link = ButtonLink,
            Text = ButtonText,
            Style = ButtonStyle,
            PrimaryColor = ButtonPrimaryColor
        };

        Content.Buttons.Add(button);
        ButtonLink = null;
        ButtonText = null;
    }
}
