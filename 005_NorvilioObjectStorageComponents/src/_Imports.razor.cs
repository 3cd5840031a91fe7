using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.ObjectStorage.Components;

/// <summary>
/// Execute has no body. The class only carries the injected localizer.
/// </summary>
public class _Imports
{
    protected void Execute()
    {
    }

    [Inject] IStringLocalizer Localizer { get; set; } = null!;
}
