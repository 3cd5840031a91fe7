/*
 * Waits on the shared OmniState's EnsureLoadedAsync during initialization and sets IsLoading only
 * after that await completes.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.Omni.Components.Stats
{
    public partial class StatsView : ComponentBase
    {
        [Inject] private OmniState Omni { get; set; }
        [Inject] private IStringLocalizer Localizer { get; set; }

        private bool IsLoading;

        protected override async Task OnInitializedAsync()
        {
            // The component can render while this await is pending.
            await Omni.EnsureLoadedAsync();
            IsLoading = true;
        }
    }
}
