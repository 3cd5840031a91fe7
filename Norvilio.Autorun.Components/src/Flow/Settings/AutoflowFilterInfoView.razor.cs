/*
 * Code-behind for a component that shows a flow's contact filter: it refreshes the flow's platform
 * support info on each parameter set, and applies filter edits by changing the filter and then
 * updating the flow.
 */
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Flow.Settings
{
    public partial class AutoflowFilterInfoView
    {
        [Parameter]
        public Autoflow Flow { get; set; }

        [Parameter]
        public AutoflowContactFilterOptions Filter { get; set; }

        [Parameter]
        public bool IsBusiness { get; set; }

        private MatrixPlatformApiSupports PlatformSupports;

        protected override void OnParametersSet()
        {
            // Set on each parameter change, so the markup's field checks follow the current Flow.
            PlatformSupports = Flow.PlatformSupports;
        }

        /// <summary>
        /// Runs the edit on the shared Filter object in place, then returns the flow's update task
        /// to the caller.
        /// </summary>
        Task UpdateAsync(Action<AutoflowContactFilterOptions> action)
        {
            action(Filter);
            return Flow.UpdateAsync();
        }
    }


}
