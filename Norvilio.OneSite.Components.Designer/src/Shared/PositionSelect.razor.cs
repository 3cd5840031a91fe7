/*
 * Passes a position edit through for two-way binding: OnValueChanged stores the new position and
 * forwards it to the parent through ValueChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.OneSite;

namespace Norvilio.OneSite.Components.Designer.Shared
{
    public partial class PositionSelect : ComponentBase
    {
        [Inject]
        private IStringLocalizer Localizer { get; set; }

        [Parameter]
        public string Label { get; set; }
        [Parameter]
        public OneSitePosition Value { get; set; }
        [Parameter]
        public EventCallback<OneSitePosition> ValueChanged { get; set; }

        private Task OnValueChanged(OneSitePosition value)
        {
            // Stored first, so this component shows the new value even before the parent passes it
            // back.
            Value = value;

            return ValueChanged.InvokeAsync(Value);
        }
    }
}
