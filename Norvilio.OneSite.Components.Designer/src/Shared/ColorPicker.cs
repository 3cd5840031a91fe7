/*
 * Shows a labelled box that displays the current TailwindColor as a coloured pill with its name,
 * and opens ColorDialog when the box is clicked. Value and ValueChanged form a two-way binding
 * pair. Select awaits the dialog and, unless it was cancelled, stores the returned colour and
 * notifies the parent. GetStyle derives the pill's inline style from Value on each render.
 */
using Norvilio.Components;
using Norvilio.OneSite;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Filled.Size20;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Filled.Size24;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size24;

namespace Norvilio.OneSite.Components.Designer.Shared {
    public partial class ColorPicker : ComponentBase {

        private const string TransparentColor = @"url('data:image/svg+xml;utf8, <svg xmlns=""http://www.w3.org/2000/svg"" viewBox=""0 0 2 2""><path fill=""white"" d=""M1,0H2V1H1V0ZM0,1H1V2H0V1Z""/><path fill=""rgb(210,210,210)"" d=""M0,0H1V1H0V0ZM1,1H2V2H1V1Z""/></svg>')";

        [Parameter]
        public string? Class { get; set; }

        [Parameter]
        public string? Label { get; set; }
        [Parameter]
        public TailwindColor? Value { get; set; }

        [Parameter]
        public EventCallback<TailwindColor?> ValueChanged { get; set; }

        /// <summary>
        /// Returns null for no colour or a transparent one, so the pill keeps its default look.
        /// Otherwise it fills with Value.Value and switches to white text above shade 500. For
        /// example, shade 600 gives "color:white;background-color:…" while shade 500 gives only the
        /// background.
        /// </summary>
        string? GetStyle() {
            if (Value is null || Value.IsTransparent()) {
                return null;
            }
            if (Value.Shade > 500) {
                return $"color:white;background-color:{Value.Value};";
            }
            return $"background-color:{Value.Value};";
        }

        [Inject] IDialogService DialogService { get; set; } = null!;

        /// <summary>
        /// The dialog is titled with Label and is 760px wide. A cancelled dialog leaves Value and
        /// the parent untouched. Otherwise the result is read as the TailwindColor that ColorDialog
        /// closes with.
        /// </summary>
        async Task Select() {
            var result = await DialogService.ShowDialogAsync<ColorDialog>(options => {
                options.Header.Title = Label;
                options.Width = "760px";
            });
            if (!result.Cancelled) {
                Value = result.GetValue<TailwindColor>();
                await ValueChanged.InvokeAsync(Value);
            }
        }

        [Inject]
        IStringLocalizer Localizer { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenElement(0, "div");
            // Caller classes are appended after the base flex column classes, and a null Class
            // adds nothing.
            builder.AddAttribute(1, "class", "flex flex-col " + Class);
            builder.OpenComponent<FluentLabel>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(label => {
                label.AddContent(4, Label);
            }));
            builder.CloseComponent();
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "mt-1 flex items-center justify-center w-full rounded border-1 border-gray-200 cursor-pointer h-8 px-2 py-1 min-h-8");
            // The whole box, not only the pill, opens the dialog.
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Select));
            builder.AddAttribute(9, "style", "background-color:var(--colorNeutralBackground3)");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "text-[13px] flex items-center justify-center w-full rounded-full");
            // When GetStyle returns null the pill renders without a style attribute.
            builder.AddAttribute(12, "style", GetStyle());
            // The colour's ToString text is shown, and nothing is shown when Value is null.
            builder.AddContent(13, Value?.ToString());
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
