/*
 * Renders the editor for a contacts content block: the shared layout editor, a divider, then one
 * filled text input per entry in Fields. Each input reads its value from Content and writes edits
 * back through SetContact, so the component keeps no copy of the contact data. The render tree is
 * built in code, with fixed sequence numbers for the static parts.
 */
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.OneSite.Components.Designer.Editors;

public class ContactsContentEditView : ComponentBase
{
    /// <summary>
    /// The order of this array sets the order in which the inputs appear on screen.
    /// </summary>
    private static readonly (string Label, ContactType Type)[] Fields =
    [
        ("Phone", ContactType.Phone),
        ("Email", ContactType.Email),
        ("WhatsApp", ContactType.WhatsApp),
        ("Telegram", ContactType.Telegram),
        ("WeChat", ContactType.WeChat),
        ("QQ", ContactType.QQ),
        ("TikTok", ContactType.TikTok),
        ("Facebook", ContactType.Facebook),
        ("Instagram", ContactType.Instagram),
        ("Threads", ContactType.Threads),
        ("YouTube", ContactType.YouTube),
        ("X", ContactType.X),
        ("Address", ContactType.Address),
    ];

    /// <summary>
    /// Must be set before the first render, because GetValue reads it once for each field.
    /// </summary>
    [Parameter]
    public ContactsContent Content { get; set; }


    private string GetValue(ContactType contactType) => Content.GetContact(contactType);
    private void SetValue(ContactType contactType, string value) => Content.SetContact(contactType, value);

    [Inject]
    private IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-col gap-4");

        builder.OpenComponent<ContentLayoutEditView>(2);
        builder.AddComponentParameter(3, "Content", Content);
        builder.CloseComponent();

        builder.AddMarkupContent(4, "<div class=\"border-t-1 border-gray-200 w-full my-3\"></div>");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "flex flex-col gap-3");

        foreach (var (label, type) in Fields)
        {
            // A region per iteration starts a fresh sequence-number scope, so the inner numbers 0
            // to 7 can repeat on every pass while the renderer still diffs each field correctly.
            builder.OpenRegion(7);
            builder.OpenElement(0, "div");
            builder.OpenComponent<FluentTextInput>(1);
            builder.AddComponentParameter(2, "Appearance", TextInputAppearance.FilledDarker);
            builder.AddComponentParameter(3, "AutoComplete", "off");
            builder.AddComponentParameter(4, "Class", "w-full");
            builder.AddComponentParameter(5, "Label", label);
            builder.AddComponentParameter(6, "Value", GetValue(type));
            // The lambda captures this pass's type, so each input updates only its own contact.
            // Passing this as receiver re-renders the component after an edit.
            builder.AddComponentParameter(7, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => SetValue(type, value)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        // Closes the field list, then the outer container.
        builder.CloseElement();
        builder.CloseElement();
    }
}
