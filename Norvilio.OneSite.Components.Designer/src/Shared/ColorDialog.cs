/*
 * Renders the body of a colour-picking dialog and closes the cascaded dialog instance with the
 * TailwindColor the user clicks. A top row holds White, Transparent and Black swatches. Below it
 * sit two 11-column grids that show TailwindColor.Colors entries 0 to 120 and 121 to 241. Every
 * swatch is a tooltip-wrapped button built by AddSwatch, and clicking one calls Select, which ends
 * the dialog with that colour as its result.
 */
using Norvilio.Components;
using Norvilio.OneSite;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.OneSite.Components.Designer.Shared {
    public class ColorDialog : ComponentBase {

        /// <summary>
        /// An inline SVG background with a 2×2 viewBox that draws alternating white and light grey
        /// squares as a checkerboard. It is what the Transparent swatch shows, since a transparent
        /// fill would otherwise look blank.
        /// </summary>
        private const string TransparentColor = @"url('data:image/svg+xml;utf8, <svg xmlns=""http://www.w3.org/2000/svg"" viewBox=""0 0 2 2""><path fill=""white"" d=""M1,0H2V1H1V0ZM0,1H1V2H0V1Z""/><path fill=""rgb(210,210,210)"" d=""M0,0H1V1H0V0ZM1,1H2V2H1V1Z""/></svg>')";

        private const string SwatchClass = "w-24 h-8 rounded-sm outline-1 -outline-offset-1 outline-black/50 sm:rounded-md dark:outline-white/10";

        private const string PaletteSwatchClass = "w-8 h-8 aspect-1/1 w-full rounded-sm outline-1 -outline-offset-1 outline-black/50 sm:rounded-md dark:outline-white/10";

        [CascadingParameter]
        public IDialogInstance DialogInstance { get; set; } = null!;

        /// <summary>
        /// Closing with the colour makes it the dialog result, which the opener reads as a
        /// TailwindColor.
        /// </summary>
        Task Select(TailwindColor color) {
            return DialogInstance.CloseAsync(color);
        }

        [Inject]
        IStringLocalizer Localizer { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenComponent<FluentDialogBody>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(body => {
                body.OpenElement(2, "div");
                body.AddAttribute(3, "class", "flex flex-col gap-3");
                body.OpenElement(4, "div");
                body.AddAttribute(5, "class", "flex gap-2 justify-center items-center");
                // AddSwatch uses the sequence numbers start through start+6, so the three fixed
                // swatches start 8 apart (6, 14, 22) and the palettes begin at 30.
                AddSwatch(body, 6, "White", SwatchClass, "background-color:#fff", TailwindColor.White);
                AddSwatch(body, 14, "Transparent", SwatchClass, "background:" + TransparentColor, TailwindColor.Transparent);
                AddSwatch(body, 22, "Black", SwatchClass, "background-color:#000", TailwindColor.Black);
                body.CloseElement();
                body.OpenElement(30, "div");
                body.AddAttribute(31, "class", "flex gap-10");
                // Each palette covers 121 entries, filling 11 columns by 11 rows. The two calls
                // together need TailwindColor.Colors to hold at least 242 entries, or ElementAt
                // throws.
                AddPalette(body, 32, 0, 121);
                AddPalette(body, 42, 121, 242);
                body.CloseElement();
                body.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the Colors entries with indexes from (inclusive) to to (exclusive) as one grid,
        /// using sequence and sequence+1 for the grid div and sequence+2 upward for its swatches.
        /// </summary>
        private void AddPalette(RenderTreeBuilder builder, int sequence, int from, int to) {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "grid grid-cols-11 gap-1");
            for (int i = from; i < to; i++) {
                TailwindColor color = TailwindColor.Colors.ElementAt(i);
                // Every swatch in the loop reuses the same sequence numbers, which is how repeated
                // content inside a loop is normally emitted. The tooltip shows the colour's
                // ToString text, and the fill uses its Value.
                AddSwatch(builder, sequence + 2, color.ToString(), PaletteSwatchClass, "background-color:" + color.Value, color);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps a button in a Tooltip carrying the given text, class and inline style. A click on
        /// the button passes the captured colour to Select.
        /// </summary>
        private void AddSwatch(RenderTreeBuilder builder, int sequence, string text, string cssClass, string style, TailwindColor color) {
            builder.OpenComponent<Tooltip>(sequence);
            builder.AddComponentParameter(sequence + 1, "Text", text);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(content => {
                content.OpenElement(sequence + 3, "button");
                content.AddAttribute(sequence + 4, "class", cssClass);
                content.AddAttribute(sequence + 5, "style", style);
                content.AddAttribute(sequence + 6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Select(color)));
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
