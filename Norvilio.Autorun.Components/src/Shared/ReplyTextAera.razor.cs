/*
 * Renders a reply text box by wrapping ToolbarTextArea and forwarding the parent's text, limits,
 * disabled flag and callbacks to it. A toolbar is placed inside the box. It holds translate and
 * quick-text buttons, a spacer, and then either a send button or a character counter. The text
 * itself lives in the parent's Value/ValueChanged binding, and this class keeps no copy of it. The
 * labels come from the injected localizer and are resolved again on every render.
 */
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Posting;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Shared;

public partial class ReplyTextAera : ComponentBase
{
    [Parameter]
    public string? Id { get; set; }
    [Parameter]
    public string? Placeholder { get; set; }
    [Parameter]
    public int Rows { get; set; } = 3;

    [Parameter]
    public bool Disabled { get; set; }
    [Parameter]
    public int Maxlength { get; set; } = 2000;
    [Parameter]
    public string? Value { get; set; }
    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }
    [Parameter]
    public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }
    [Parameter]
    public EventCallback OnSend { get; set; }

    [Parameter]
    public bool IsReply { get; set; }

    /// <summary>
    /// Current length of the bound text, with a null Value counted as 0. For example, "hello" gives
    /// 5, and the counter shows "5 / 2000" with the default Maxlength.
    /// </summary>
    private int Count => Value?.Length ?? 0;

    [Inject]
    private IDialogService DialogService { get; set; } = default!;
    [Inject]
    private IStringLocalizer Localizer { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The constant sequence numbers on each builder call let Blazor diff renders by position,
        // so every call site needs its own fixed number that never changes between renders.
        builder.OpenComponent<ToolbarTextArea>(0);
        builder.AddComponentParameter(1, "Id", Id);
        builder.AddComponentParameter(2, "Placeholder", Placeholder);
        builder.AddComponentParameter(3, "Value", Value);
        // Each edit goes back through the parent's ValueChanged, so the text box stays in step
        // with the parent only if the parent updates Value in response.
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
        builder.AddComponentParameter(5, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
        builder.AddComponentParameter(6, "Disabled", Disabled);
        builder.AddComponentParameter(7, "Maxlength", Maxlength);
        builder.AddComponentParameter(8, "Rows", Rows);
        // The toolbar fragment is passed as the text area's ChildContent and rebuilt on every
        // render of this component, so the button labels and Disabled follow the current
        // parameters.
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(toolbar =>
        {
            toolbar.OpenComponent<FluentButton>(10);
            toolbar.AddComponentParameter(11, "Appearance", (ButtonAppearance?)ButtonAppearance.Transparent);
            toolbar.AddComponentParameter(12, "Disabled", Disabled);
            toolbar.AddComponentParameter(13, "BackgroundColor", "transparent");
            toolbar.AddComponentParameter(14, "Class", "text-[13px] text-text");
            toolbar.AddComponentParameter(15, "IconStart", (Icon)new Icons.Regular.Size20.Translate());
            toolbar.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenTranslate));
            toolbar.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(18, Localizer["action.translate"].Value);
            }));
            toolbar.CloseComponent();
            toolbar.AddMarkupContent(19, "\r\n    ");

            toolbar.OpenComponent<FluentButton>(20);
            toolbar.AddComponentParameter(21, "Appearance", (ButtonAppearance?)ButtonAppearance.Transparent);
            toolbar.AddComponentParameter(22, "Disabled", Disabled);
            toolbar.AddComponentParameter(23, "BackgroundColor", "transparent");
            toolbar.AddComponentParameter(24, "Class", "text-[13px] text-text");
            toolbar.AddComponentParameter(25, "IconStart", (Icon)new Icons.Regular.Size20.ChevronDoubleDown());
            toolbar.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenQuickReply));
            toolbar.AddAttribute(27, "ChildContent", (RenderFragment)(content =>
            {
                // The label depends on IsReply, and each branch has its own sequence number so the
                // diff treats the two texts as distinct content.
                if (IsReply)
                {
                    content.AddContent(28, Localizer["omni:label.quick_reply"].Value);
                }
                else
                {
                    content.AddContent(29, Localizer["omni:label.quick_text"].Value);
                }
            }));
            toolbar.CloseComponent();
            toolbar.AddMarkupContent(30, "\r\n    ");

            toolbar.OpenComponent<FluentSpacer>(31);
            toolbar.CloseComponent();

            // With an OnSend handler the send button takes the right-hand slot. Without one, that
            // slot shows the Count / Maxlength counter instead, so the two are never rendered
            // together.
            if (OnSend.HasDelegate)
            {
                toolbar.OpenComponent<FluentButton>(32);
                toolbar.AddComponentParameter(33, "Appearance", (ButtonAppearance?)ButtonAppearance.Transparent);
                toolbar.AddComponentParameter(34, "Disabled", Disabled);
                toolbar.AddComponentParameter(35, "BackgroundColor", "transparent");
                toolbar.AddComponentParameter(36, "Class", "text-[13px] text-text");
                toolbar.AddComponentParameter(37, "IconStart", (Icon)new Icons.Regular.Size20.Send());
                toolbar.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSend));
                toolbar.AddAttribute(39, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(40, Localizer["action.send"].Value);
                }));
                toolbar.CloseComponent();
            }
            else
            {
                toolbar.OpenElement(41, "div");
                toolbar.AddAttribute(42, "class", "text-[13px] text-muted");
                toolbar.AddContent(43, $"{Count} / {Maxlength}");
                toolbar.CloseElement();
            }
        }));
        builder.CloseComponent();
    }
}
