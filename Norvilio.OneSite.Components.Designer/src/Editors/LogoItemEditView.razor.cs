/*
 * Code side of a single logo item editor: the injected localizer plus the edited item parameter.
 */
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Norvilio.OneSite.Components.Designer.Editors;

public partial class LogoItemEditView
{
    [Inject] private IStringLocalizer Localizer { get; set; }
    [Parameter] public LogoItem Item { get; set; }
}
