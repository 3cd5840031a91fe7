/*
 * Renders a toast body that shows an action event's message and, on click, navigates to the
 * event's address and closes the toast. OnInitialized copies the message, and the address plus a
 * pointer cursor style only for OpenEventMessage content. The render tree then binds Open to a
 * click anywhere on the body.
 */
using Norvilio;
using Microsoft.AspNetCore.Components;
using SourceGeneration.ActionDispatcher;

namespace Norvilio.Components.Hybrid;


public partial class OpenEventToast : ComponentBase
{
    /// <summary>
    /// Url and Style stay null for plain messages, so the style attribute is just the padding and
    /// Open skips navigation.
    /// </summary>
    private string Message, Url, Style;
    [Parameter]
    public ActionEventMessage Content { get; set; }
    [CascadingParameter]
    public Microsoft.FluentUI.AspNetCore.Components.IToastInstance ToastInstance { get; set; }
    /// <summary>
    /// Content is read once here, so later changes to the Content parameter never reach these
    /// fields.
    /// </summary>
    protected override void OnInitialized()
    {
        Message = Content.Message;
        if(Content is OpenEventMessage openEventMessage)
        {
            Url = openEventMessage.OpenUrl;
            Style= "cursor:pointer;";
        }
    }
    [Inject]
    private Microsoft.Extensions.Localization.IStringLocalizer Loc { get; set; }
    [Inject]
    private NavigationManager Navigation { get; set; }

    /// <summary>
    /// Opens the message's address in the app (a flow report's "/flow/{id}/report/{id}" opens
    /// that report) and closes the toast; a message without one only closes it.
    /// </summary>
    private async Task Open()
    {
        if (Url != null)
            Navigation.NavigateTo(Url);
        // The toast instance comes from a cascade and may be absent, so closing is skipped when
        // none was supplied.
        if (ToastInstance != null)
            await ToastInstance.CloseAsync();
    }
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "fluent-toast-body flex flex-col gap-4 mt-3");
        __builder.AddAttribute(2, "style", "padding-left:4px;" + Style);
        __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(3, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Open));
        // The divider and details block appear only for a non-blank message, while the clickable
        // container is always rendered.
        if (!string.IsNullOrWhiteSpace(Message)) 
        {
            __builder.AddMarkupContent(4, "<div class=\"border-t-1 border-gray-200 w-full\"></div>\n        ");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "fluent-toast-details whitespace-pre-line leading-7");
            __builder.AddContent(7, Message);
            __builder.CloseElement();
        }
        __builder.CloseElement();
    }
}
