using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Norvilio.OneSite.Components.Contents;

/// <summary>The contacts of a contacts block, each under its kind (Phone, Email, WhatsApp, …).</summary>
public class ContactsContentRenderer : ComponentBase
{
    [Parameter] public ContactsContent Content { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "dl");
        builder.AddAttribute(1, "class", "ones-grid ones-grid-cols-3");
        foreach (var (type, value) in Content.Contacts.OrderBy(x => x.Key))
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "flex flex-col gap-1");
            builder.OpenElement(4, "dt");
            builder.AddAttribute(5, "class", "text-sm text-ones-muted");
            builder.AddContent(6, type.ToString());
            builder.CloseElement();
            builder.OpenElement(7, "dd");
            builder.AddAttribute(8, "class", "text-base font-semibold break-all");
            builder.AddContent(9, value);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
