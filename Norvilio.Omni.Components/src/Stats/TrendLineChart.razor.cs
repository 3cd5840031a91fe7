/*
 * Draws a trend line of Values on a canvas through a JavaScript module imported after the first
 * render, once the canvas element exists. UpdateValues redraws through the same module, and
 * DisposeAsync releases it. A line needs at least two values. With fewer on first render the
 * module is never imported, so later UpdateValues calls draw nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

namespace Norvilio.Omni.Components.Stats
{
    public partial class TrendLineChart : ComponentBase, IAsyncDisposable
    {
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IStringLocalizer Localizer { get; set; }

        [Parameter, EditorRequired] public List<double> Values { get; set; } = new();

        [Parameter] public string Height { get; set; } = "60px";
        [Parameter] public string LineColor { get; set; } = "#409eff";
        [Parameter] public int LineWidth { get; set; } = 1;

        /// <summary>ElementReference for canvas</summary>
        private ElementReference canvasRef;

        /// <summary>JS module</summary>
        private IJSObjectReference trendLineModule;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // canvasRef is bound only after rendering, so drawing waits for OnAfterRenderAsync.
            // The firstRender check keeps the import from repeating.
            if (firstRender && Values.Count >= 2)
            {
                // Load the component's JS module, served beside it (one app, so under its path in the
                // project rather than under _content/)
                trendLineModule = await JSRuntime.InvokeAsync<IJSObjectReference>(
                    "import", "/Norvilio.Omni.Components/src/Stats/TrendLineChart.razor.js"
                );

                // Call draw function
                await trendLineModule.InvokeVoidAsync("drawTrendLine", canvasRef, Values, LineColor, LineWidth);
            }
        }

        /// <summary>Exposed method to update the data externally</summary>
        public async Task UpdateValues(List<double> newValues)
        {
            Values = newValues;

            // A null module means the first render had fewer than two values.
            if (trendLineModule != null && Values.Count >= 2)
            {
                await trendLineModule.InvokeVoidAsync("drawTrendLine", canvasRef, Values, LineColor, LineWidth);
            }
        }

        /// <summary>Release JS module references</summary>
        public async ValueTask DisposeAsync()
        {
            // The module is null if it was never imported, so there is nothing to release.
            if (trendLineModule != null)
            {
                await trendLineModule.DisposeAsync();
            }
        }
    }
}
