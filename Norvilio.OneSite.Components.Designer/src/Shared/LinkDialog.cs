/*
 * Renders the body and buttons of a dialog that asks for an absolute http or https link and closes
 * the cascaded dialog instance with it. The text input writes into Link on every change, which
 * drives whether the add button is enabled. Confirm validates the trimmed text. It either closes
 * the dialog with the parsed URI's string or sets Error, which makes the next render show an error
 * row under the input. The cancel button cancels the dialog instead.
 */
using System.Linq.Expressions;
using Norvilio.Components;
using Norvilio.OneSite;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using ErrorCircleIcon = Microsoft.FluentUI.AspNetCore.Components.Icons.Filled.Size16.ErrorCircle;
using SaveIcon = Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20.Save;

namespace Norvilio.OneSite.Components.Designer.Shared {
    public partial class LinkDialog : ComponentBase {

        /// <summary>
        /// Passed to the add button as its Loading state.
        /// </summary>
        private bool Processing;

        /// <summary>
        /// Message shown below the input when non-null. Confirm sets it when the link is rejected.
        /// </summary>
        private string? Error;

        /// <summary>
        /// Current text of the input, bound two-way through Value and ValueChanged.
        /// </summary>
        private string? Link;

        [CascadingParameter]
        public IDialogInstance DialogInstance { get; set; } = null!;

        [Inject]
        IStringLocalizer Localizer { get; set; } = null!;

        Task Confirm() {
            if (!Uri.TryCreate(Link?.Trim(), UriKind.Absolute, out var uri) || uri.Scheme is not ("http" or "https")) {
                Error = "请输入 http:// 或 https:// 开头的链接";
                return Task.CompletedTask;
            }
            // The result is the parsed Uri's string form rather than the raw typed text.
            return DialogInstance.CloseAsync(uri.ToString());
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenComponent<FluentDialogBody>(0);
            builder.AddComponentParameter(1, "Style", "min-height:0");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(body => {
                body.OpenElement(3, "div");
                body.AddAttribute(4, "class", "w-full");
                body.OpenComponent<FluentTextInput>(5);
                body.AddComponentParameter(6, "Class", "w-full");
                body.AddComponentParameter(7, "Appearance", TextInputAppearance.FilledDarker);
                body.AddComponentParameter(8, "Label", "图片链接");
                body.AddComponentParameter(9, "MaxLength", 400);
                body.AddComponentParameter(10, "AutoComplete", "off");
                body.AddComponentParameter(11, "Required", true);
                // Immediate updates Link while typing, so the add button's Disabled state follows
                // the text without waiting for the input to lose focus.
                body.AddComponentParameter(12, "Immediate", true);
                body.AddComponentParameter(13, "Placeholder", "输入图片的网络链接");
                body.AddComponentParameter(14, "Value", Link);
                body.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Link = value));
                // Supplies the expression for the bound field, as Blazor input components expect
                // alongside Value and ValueChanged.
                body.AddComponentParameter(16, "ValueExpression", (Expression<Func<string?>>)(() => Link));
                body.CloseComponent();
                body.CloseElement();
                // The separator and the icon-plus-message row appear only after a rejected
                // Confirm.
                if (Error != null) {
                    body.AddMarkupContent(17, "<div class=\"border-t-1 border-gray-200 w-full my-4\"></div>");
                    body.OpenElement(18, "div");
                    body.AddAttribute(19, "class", "flex flex-row items-center");
                    body.OpenComponent<FluentIcon<ErrorCircleIcon>>(20);
                    body.AddComponentParameter(21, "Value", new ErrorCircleIcon());
                    body.AddComponentParameter(22, "Color", Color.Error);
                    body.CloseComponent();
                    body.OpenElement(24, "div");
                    body.AddAttribute(25, "class", "ml-2 text-sm");
                    body.AddAttribute(26, "style", "color:var(--error)");
                    body.AddContent(27, Error);
                    body.CloseElement();
                    body.CloseElement();
                }
            }));
            // The dialog's action area holds two buttons: add, which runs Confirm, and cancel.
            builder.AddAttribute(28, "ActionTemplate", (RenderFragment)(actions => {
                actions.OpenElement(29, "div");
                actions.AddAttribute(30, "class", "flex flex-row gap-3");
                actions.OpenComponent<FluentButton>(31);
                actions.AddComponentParameter(32, "Appearance", ButtonAppearance.Outline);
                actions.AddComponentParameter(33, "Class", "w-25");
                actions.AddComponentParameter(34, "Loading", Processing);
                // Empty or whitespace-only text disables add, so Confirm only runs with some text
                // present.
                actions.AddComponentParameter(35, "Disabled", string.IsNullOrWhiteSpace(Link));
                actions.AddComponentParameter(36, "IconStart", (Icon)new SaveIcon());
                actions.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
                actions.AddAttribute(38, "ChildContent", (RenderFragment)(content => {
                    // Button captions come from the injected localizer keys.
                    content.AddContent(39, (string)Localizer["action.add"]);
                }));
                actions.CloseComponent();
                actions.OpenComponent<FluentButton>(41);
                actions.AddComponentParameter(42, "Appearance", ButtonAppearance.Default);
                actions.AddComponentParameter(43, "Class", "w-20");
                // Cancelling closes the dialog without a value.
                actions.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DialogInstance.CancelAsync()));
                actions.AddAttribute(45, "ChildContent", (RenderFragment)(content => {
                    content.AddContent(46, (string)Localizer["action.cancel"]);
                }));
                actions.CloseComponent();
                actions.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
