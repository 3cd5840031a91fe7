/*
 * Renders a full-width filled select whose options are the ten OneSiteAspectRatio values, each
 * labelled with a fixed text. Value and ValueChanged form a two-way binding pair. When the inner
 * FluentSelect reports a choice, OnValueChanged stores it locally and then forwards it to the
 * parent. The options are built by AddOption, and each call claims its own block of render
 * sequence numbers.
 */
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
    public class AspectRatioSelect : ComponentBase {

        [Parameter]
        public string? Label { get; set; }

        [Parameter]
        public string? Class { get; set; }

        [Parameter]
        public OneSiteAspectRatio Value { get; set; }
        [Parameter]
        public EventCallback<OneSiteAspectRatio> ValueChanged { get; set; }

        /// <summary>
        /// Value is stored before the callback runs so that this component re-renders with the new
        /// choice even if the parent does not pass a new Value back.
        /// </summary>
        private Task OnValueChanged(OneSiteAspectRatio value) {
            Value = value;
            return ValueChanged.InvokeAsync(Value);
        }

        [Inject]
        IStringLocalizer Localizer { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenComponent<FluentSelect<OneSiteAspectRatio, OneSiteAspectRatio>>(0);
            builder.AddComponentParameter(1, "Appearance", ListAppearance.FilledLighter);
            builder.AddComponentParameter(2, "Class", Class);
            builder.AddComponentParameter(3, "Width", "100%");
            builder.AddComponentParameter(4, "Label", Label);
            builder.AddComponentParameter(5, "Value", Value);
            // The callback targets this component, so Blazor re-renders it after OnValueChanged
            // finishes.
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<OneSiteAspectRatio>(this, OnValueChanged));
            // Each AddOption call uses four sequence numbers, from its start to start+3. Starting
            // at 8 and stepping by 5 (8, 13, 18, and so on up to 53) keeps the blocks apart, so
            // the diff never sees two different frames with the same number.
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(options => {
                AddOption(options, 8, OneSiteAspectRatio.Auto, "实际大小");
                AddOption(options, 13, OneSiteAspectRatio.Ratio_1_1, "1 : 1");
                AddOption(options, 18, OneSiteAspectRatio.Ratio_3_2, "3 : 2");
                AddOption(options, 23, OneSiteAspectRatio.Ratio_4_3, "4 : 3");
                AddOption(options, 28, OneSiteAspectRatio.Ratio_16_9, "16 : 9");
                AddOption(options, 33, OneSiteAspectRatio.Ratio_21_9, "21 : 9");
                AddOption(options, 38, OneSiteAspectRatio.Ratio_2_3, "2 : 3");
                AddOption(options, 43, OneSiteAspectRatio.Ratio_3_4, "3 : 4");
                AddOption(options, 48, OneSiteAspectRatio.Ratio_9_16, "9 : 16");
                AddOption(options, 53, OneSiteAspectRatio.Ratio_9_21, "9 : 21");
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one FluentOption whose value is the enum member and whose content is the plain
        /// label text. It takes the sequence numbers sequence through sequence+3.
        /// </summary>
        private static void AddOption(RenderTreeBuilder builder, int sequence, OneSiteAspectRatio value, string text) {
            builder.OpenComponent<FluentOption<OneSiteAspectRatio>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Value", value);
            // The lambda captures sequence and text, so each option's content fragment keeps its
            // own label and numbers after this method returns.
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(content => {
                content.AddContent(sequence + 3, text);
            }));
            builder.CloseComponent();
        }
    }
}
