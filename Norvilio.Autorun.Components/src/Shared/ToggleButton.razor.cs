/*
 * Renders a button whose active look comes from Checked, through a data-state attribute that the
 * data-[state=active] class styles. A click asks the parent to flip Checked via CheckedChanged.
 * The component never changes Checked itself, so the look changes only once the parent passes the
 * new value back.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Shared;

public partial class ToggleButton : ComponentBase
{
    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string Style { get; set; }

    [Parameter]
    public bool Checked { get; set; }

    [Parameter]
    public EventCallback<bool> CheckedChanged { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }
    [Inject]
    IStringLocalizer Localizer { get; set; }

    private Task Click() => CheckedChanged.InvokeAsync(!Checked);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        // Caller classes are appended after the built-in ones, and a null Class just leaves a
        // trailing space.
        builder.AddAttribute(1, "class", "flex items-center text-sm text-text min-h-9 h-9 px-2 rounded-lg hover:cursor-pointer data-[state=active]:bg-slate-200 text-left transition-all hover:bg-slate-200 " + Class);
        builder.AddAttribute(2, "style", Style);
        builder.AddAttribute(3, "data-state", Checked ? "active" : "inactive");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Click));
        builder.AddContent(5, ChildContent);
        builder.CloseElement();
    }
}
