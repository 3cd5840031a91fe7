/*
 * Renders a dialog body that asks for a site name and has the injected OneSite state create the
 * site, then closes the cascaded dialog. BuildRenderTree places two render fragments in a
 * FluentDialogBody: BuildBody for the name input and any error line, and BuildActions for the
 * Create and Cancel buttons. Name, Error and IsProcessing are the state these parts share. The
 * input writes Name, Create reads it and sets Error and IsProcessing, and each re-render passes
 * them back into the fragments. The template choice arrives through Content and is forwarded
 * unchanged.
 */
using System;
using System.Linq.Expressions;
using Norvilio.OneSite.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;
using Welrevel.Extensions.Blazor.Frameworks.Core;

namespace Norvilio.OneSite.Components.Designer.Dialogs;

public partial class SiteCreateDialog : ComponentBase
{
    /// <summary>
    /// Supplied by the hosting dialog. Cancel calls CancelAsync on it, and a successful Create
    /// calls CloseAsync.
    /// </summary>
    [CascadingParameter]
    public IDialogInstance DialogInstance { get; set; }

    [Parameter]
    public SiteCreateOptions Content { get; set; }

    /// <summary>
    /// True only while Create is awaiting, and it drives the Create button's Loading state.
    /// </summary>
    bool IsProcessing { get; set; }

    /// <summary>
    /// When null, no error line is rendered. Create clears it before each attempt and fills it with
    /// the exception message on failure.
    /// </summary>
    string Error { get; set; }

    string Name { get; set; }

    string Description { get; set; }

    [Inject]
    OneSiteState State { get; set; }

    [Inject] IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree( RenderTreeBuilder builder )
    {
        builder.OpenComponent<FluentDialogBody>( 0 );
        builder.AddAttribute( 1, "ChildContent", (RenderFragment)BuildBody );
        builder.AddAttribute( 2, "ActionTemplate", (RenderFragment)BuildActions );
        builder.CloseComponent();
    }

    void BuildBody( RenderTreeBuilder builder )
    {
        builder.OpenElement( 0, "div" );
        builder.AddAttribute( 1, "class", "flex flex-col gap-4" );
        builder.OpenElement( 2, "div" );
        builder.AddAttribute( 3, "class", "w-full" );

        builder.OpenComponent<FluentTextInput>( 4 );
        builder.AddComponentParameter( 5, "Label", (string)Localizer["label.name"] );
        builder.AddComponentParameter( 6, "AutoComplete", "off" );
        builder.AddComponentParameter( 7, "Class", "w-full" );
        builder.AddComponentParameter( 8, "Required", true );
        // Immediate makes the input push Name as the user types, so the Create button's Disabled
        // check follows each keystroke.
        builder.AddComponentParameter( 9, "Immediate", true );
        builder.AddComponentParameter( 10, "Appearance", TextInputAppearance.FilledDarker );
        builder.AddComponentParameter( 11, "Value", Name );
        builder.AddComponentParameter( 12, "ValueChanged", EventCallback.Factory.Create<string>( this, value => Name = value ) );
        builder.AddComponentParameter( 13, "ValueExpression", (Expression<Func<string>>)( () => Name ) );
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        if ( Error != null )
        {
            builder.AddMarkupContent( 14, "<div class=\"border-t-1 border-gray-200 w-full my-4\"></div>" );

            builder.OpenElement( 15, "div" );
            builder.AddAttribute( 16, "class", "flex flex-row items-center" );

            builder.OpenComponent<FluentIcon<Icons.Filled.Size16.ErrorCircle>>( 17 );
            builder.AddComponentParameter( 18, "Value", new Icons.Filled.Size16.ErrorCircle() );
            builder.AddComponentParameter( 19, "Color", Color.Error );
            builder.CloseComponent();

            builder.OpenElement( 20, "div" );
            builder.AddAttribute( 21, "class", "ml-2 text-sm" );
            builder.AddAttribute( 22, "style", "color:var(--error)" );
            builder.AddContent( 23, Error );
            builder.CloseElement();

            builder.CloseElement();
        }
    }

    void BuildActions( RenderTreeBuilder builder )
    {
        builder.OpenElement( 0, "div" );
        builder.AddAttribute( 1, "class", "flex flex-row gap-3" );

        builder.OpenComponent<FluentButton>( 2 );
        builder.AddComponentParameter( 3, "Appearance", ButtonAppearance.Primary );
        builder.AddComponentParameter( 4, "Class", "w-24" );
        builder.AddComponentParameter( 5, "Loading", IsProcessing );
        // Keeps Create from running while Name is null or whitespace, which is what lets Create
        // call Name.Trim() without a null check.
        builder.AddComponentParameter( 6, "Disabled", string.IsNullOrWhiteSpace( Name ) );
        builder.AddComponentParameter( 7, "IconStart", (Icon)new Icons.Regular.Size20.Add() );
        builder.AddComponentParameter( 8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>( this, Create ) );
        builder.AddAttribute( 9, "ChildContent", (RenderFragment)( child => child.AddContent( 0, (string)Localizer["action.create"] ) ) );
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>( 10 );
        builder.AddComponentParameter( 11, "Appearance", ButtonAppearance.Default );
        builder.AddComponentParameter( 12, "Class", "w-20" );
        builder.AddComponentParameter( 13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>( this, () => DialogInstance.CancelAsync() ) );
        builder.AddAttribute( 14, "ChildContent", (RenderFragment)( child => child.AddContent( 0, (string)Localizer["action.cancel"] ) ) );
        builder.CloseComponent();

        builder.CloseElement();
    }

    async Task Create()
    {
        // The async EventCallback re-renders when the handler first yields, so the button shows
        // its loading state during the awaits below, and again when the handler finishes.
        IsProcessing = true;
        Error = null;
        try
        {
            // Only the trimmed name is sent, e.g. "  Shop " becomes "Shop", while NewTemplate and
            // TemplateId pass through as given. The dialog closes only if creation returns without
            // throwing.
            await State.CreateAsync(Name.Trim(), Description, Content.NewTemplate, Content.TemplateId);
            await DialogInstance.CloseAsync();
        }
        catch (Exception ex)
        {
            // Any failure keeps the dialog open and shows the message under the input, so the user
            // can edit the name and retry.
            Error = ex.Message;
        }
        finally
        {
            // Runs on both paths, so the button leaves its loading state after an error as well.
            IsProcessing = false;
        }
    }

    /// <summary>
    /// Carries the template choice into the dialog as its Content parameter.
    /// </summary>
    public class SiteCreateOptions
    {
        public bool NewTemplate { get; set; }

        public long? TemplateId { get; set; }
    }
}
