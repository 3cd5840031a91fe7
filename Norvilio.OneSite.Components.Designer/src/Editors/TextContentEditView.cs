/*
 * Edits the text of a text section for the language given by the cascaded RenderState. It keeps a
 * local copy in Text for display and writes every change straight into Content.Text.
 */
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Welrevel.Extensions.Blazor.Frameworks.Core;

namespace Norvilio.OneSite.Components.Designer.Editors;

public class TextContentEditView : ComponentBase
{
    [Parameter] public TextContent Content { get; set; }

    string Text { get; set; }

    [CascadingParameter] public RenderState RenderState { get; set; }

    protected override void OnParametersSet()
    {
        // Null when the content has no text yet. Text is reloaded each time parameters are set.
        Text = Content.Text?.Get( RenderState.Language );
    }

    void TextChanged( string value )
    {
        // Blank input is stored as null and other input is trimmed, e.g. "  hi " becomes "hi" and
        // "   " becomes null.
        if ( string.IsNullOrWhiteSpace( value ) )
        {
            value = null;
        }

        value = value?.Trim();

        Text = value;

        // The localized text object is created on the first edit so the per-language indexer has a
        // target.
        Content.Text                 ??= new LocalizationText();
        Content.Text[RenderState.Language] = value;
    }

    [Inject] IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree( RenderTreeBuilder builder )
    {
        builder.OpenComponent<FluentTextArea>( 0 );
        builder.AddComponentParameter( 1, "Appearance", TextAreaAppearance.FilledDarker );
        builder.AddComponentParameter( 2, "Class", "w-full" );
        builder.AddComponentParameter( 3, "Label", "文本" );
        builder.AddComponentParameter( 4, "Rows", "20" );
        builder.AddComponentParameter( 5, "Immediate", true );
        builder.AddComponentParameter( 6, "Value", Text );
        builder.AddComponentParameter( 7, "ValueChanged", EventCallback.Factory.Create<string>( this, TextChanged ) );
        builder.CloseComponent();
    }
}
