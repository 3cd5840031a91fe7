using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.OneSite.Components.Designer;

class EmptyLayout : LayoutComponentBase
{
	
}
