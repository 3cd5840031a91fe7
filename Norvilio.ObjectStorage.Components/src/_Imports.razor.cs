using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.ObjectStorage.Components;

/// <summary>
/// The class only carries the injected localizer; _Imports.razor holds the usings.
/// </summary>
public partial class _Imports
{
    [Inject] IStringLocalizer Localizer { get; set; } = null!;
}
