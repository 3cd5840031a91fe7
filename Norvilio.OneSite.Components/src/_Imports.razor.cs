/*
 * Declares a plain class, not a component, with an injected-localizer property and an empty
 * Execute method.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components
{
    public class _Imports
    {
        [Inject]
        private IStringLocalizer Localizer { get; set; }

        protected void Execute()
        {
        }
    }
}
