/*
 * Edits a stats section in place. It shows the section's layout editor, lists each name and value
 * pair in Content.Items with a remove button, and offers two text inputs plus an Add button to
 * append a new pair. Remove and Add change Content.Items directly, so edits land in the object the
 * parent passed in, and the component's re-render after each click shows them. NewName and
 * NewValue hold the pending pair between renders and are cleared after each successful add.
 */
using System;
using System.Linq.Expressions;
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;

namespace Norvilio.OneSite.Components.Designer.Editors;

public class StatsContentEditView : ComponentBase
{
    [Parameter] public StatsContent Content { get; set; }

    string NewName { get; set; }

    string NewValue { get; set; }

    /// <summary>
    /// Both fields must contain a non-whitespace character. Add checks this itself because the Add
    /// button is never disabled.
    /// </summary>
    bool CanAdd => !string.IsNullOrWhiteSpace(NewName) &&
                   !string.IsNullOrWhiteSpace(NewValue);

    void Remove( StatItem item )
    {
        // The item comes from the clicked row's handler and identifies which entry is taken out.
        Content.Items.Remove( item );
    }

    void Add()
    {
        if ( !CanAdd )
        {
            return;
        }

        // Stored values are trimmed, e.g. NewName " Users " and NewValue " 1,200" give Name
        // "Users" and Value "1,200".
        Content.Items.Add(
            new StatItem {
                Name  = NewName.Trim(),
                Value = NewValue.Trim()
            }
        );

        // Resetting to null empties both inputs on the next render, ready for another pair.
        NewName  = null;
        NewValue = null;
    }

    [Inject] IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree( RenderTreeBuilder builder )
    {
        builder.OpenElement( 0, "div" );
        builder.AddAttribute( 1, "class", "flex flex-col gap-4" );

        builder.OpenComponent<ContentLayoutEditView>( 2 );
        // The shared layout editor receives the same object viewed as SectionContent, so layout
        // edits also land on Content.
        builder.AddComponentParameter( 3, "Content", (SectionContent)Content );
        builder.CloseComponent();

        builder.AddMarkupContent( 4, "<div class=\"border-t-1 border-gray-200 w-full my-3\"></div>" );

        builder.OpenElement( 5, "div" );
        builder.AddAttribute( 6, "class", "border-1 border-gray-200 p-2 rounded-lg" );
        builder.OpenElement( 7, "div" );
        builder.AddAttribute( 8, "class", "grid gap-3 items-center" );
        // Three columns per row hold the name, the value and a fixed 32px remove button, so each
        // item must emit exactly three cells to keep rows aligned.
        builder.AddAttribute( 9, "style", "grid-template-columns: 1fr 1fr 32px" );

        // An empty Items list renders the bordered box with no rows.
        foreach ( var item in Content.Items )
        {
            builder.OpenElement( 10, "div" );
            builder.AddAttribute( 11, "class", "font-semibold" );
            builder.AddContent( 12, item.Name );
            builder.CloseElement();

            builder.OpenElement( 13, "div" );
            builder.AddContent( 14, item.Value );
            builder.CloseElement();

            builder.OpenElement( 15, "div" );
            builder.OpenComponent<FluentButton>( 16 );
            builder.AddComponentParameter( 17, "IconStart", (Icon)new Icons.Regular.Size12.Dismiss() );
            builder.AddComponentParameter( 18, "BackgroundColor", "transparent" );
            // The lambda captures this iteration's item, so each button removes its own row.
            builder.AddComponentParameter( 19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>( this, () => Remove( item ) ) );
            builder.AddComponentParameter( 20, "IconOnly", true );
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent( 21, "<div class=\"border-t-1  border-gray-200\"></div>" );

        // The input pair and the Add button are stacked and aligned to the right edge.
        builder.OpenElement( 22, "div" );
        builder.AddAttribute( 23, "class", "flex flex-col items-end gap-2" );

        builder.OpenElement( 24, "div" );
        builder.AddAttribute( 25, "class", "flex flex-row gap-3" );

        builder.OpenElement( 26, "div" );
        builder.OpenComponent<FluentTextInput>( 27 );
        builder.AddComponentParameter( 28, "Appearance", TextInputAppearance.FilledDarker );
        builder.AddComponentParameter( 29, "AutoComplete", "off" );
        builder.AddComponentParameter( 30, "Label", "指标名" );
        builder.AddComponentParameter( 31, "Class", "w-full" );
        builder.AddComponentParameter( 32, "Value", NewName );
        builder.AddComponentParameter( 33, "ValueChanged", EventCallback.Factory.Create<string>( this, value => NewName = value ) );
        builder.AddComponentParameter( 34, "ValueExpression", (Expression<Func<string>>)( () => NewName ) );
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement( 35, "div" );
        builder.OpenComponent<FluentTextInput>( 36 );
        builder.AddComponentParameter( 37, "Appearance", TextInputAppearance.FilledDarker );
        builder.AddComponentParameter( 38, "AutoComplete", "off" );
        builder.AddComponentParameter( 39, "Class", "w-full" );
        builder.AddComponentParameter( 40, "Label", "指标值" );
        builder.AddComponentParameter( 41, "Value", NewValue );
        builder.AddComponentParameter( 42, "ValueChanged", EventCallback.Factory.Create<string>( this, value => NewValue = value ) );
        builder.AddComponentParameter( 43, "ValueExpression", (Expression<Func<string>>)( () => NewValue ) );
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement( 44, "div" );
        builder.OpenComponent<FluentButton>( 45 );
        builder.AddComponentParameter( 46, "Appearance", ButtonAppearance.Subtle );
        // Clicks while CanAdd is false leave both Items and the inputs unchanged.
        builder.AddComponentParameter( 47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>( this, Add ) );
        builder.AddComponentParameter( 48, "IconStart", (Icon)new Icons.Regular.Size16.Add() );
        builder.AddAttribute( 49, "ChildContent", (RenderFragment)( child => child.AddContent( 0, "添加" ) ) );
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
