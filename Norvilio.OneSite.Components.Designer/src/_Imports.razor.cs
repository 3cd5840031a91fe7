/*
 * Adds an injected string localizer to the _Imports component class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Designer;

public partial class _Imports
{
    /// <summary>
    /// Blazor assigns this after construction, so null! only silences nullability warnings.
    /// </summary>
    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;
}
