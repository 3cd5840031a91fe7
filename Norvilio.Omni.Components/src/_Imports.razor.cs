/*
 * Injects a string localizer into the shared _Imports component partial class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.Omni.Components;

public partial class _Imports
{
    [Inject] private IStringLocalizer Localizer { get; set; }
}
