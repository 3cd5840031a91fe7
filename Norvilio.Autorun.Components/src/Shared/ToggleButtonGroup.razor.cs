/*
 * Renders a clickable header with a title and a chevron, and shows ChildContent beneath it only
 * while Expand is true. Expand serves both as a parameter and as local state: Toggle flips it in
 * place and then reports the new value. Because of this, the group also expands and collapses when
 * the parent does not bind ExpandChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;
using System.Threading.Tasks;

namespace Norvilio.Autorun.Components.Shared;
public class ToggleButtonGroup : ComponentBase
{
    [Parameter]
    public string Title{ get; set; }

    [Parameter]
    public bool Expand { get; set; }

    [Parameter]
    public EventCallback<bool> ExpandChanged { get; set; }
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    private Task Toggle()
    {
        // Flipping before InvokeAsync lets the re-render after the click show the new state even
        // with no handler. A bound parent that re-renders passes its own value back in.
        Expand = !Expand;
        return ExpandChanged.InvokeAsync(Expand);
    }
    [Inject]
    IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex w-full px-2 h-9 min-h-9 items-center justify-between cursor-pointer");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "text-sm text-foregound font-semibold");
        builder.AddContent(5, Title);
        builder.CloseElement();
        // An up chevron means expanded. The two branches use distinct sequence numbers, so the
        // icon component is swapped instead of reused.
        if (Expand)
        {
            builder.OpenComponent<FluentIcon<Size20.ChevronUp>>(6);
            builder.AddComponentParameter(7, "Color", Color.Neutral);
            builder.AddComponentParameter(8, "Value", new Size20.ChevronUp());
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<FluentIcon<Size20.ChevronDown>>(9);
            builder.AddComponentParameter(10, "Color", Color.Neutral);
            builder.AddComponentParameter(11, "Value", new Size20.ChevronDown());
            builder.CloseComponent();
        }
        builder.CloseElement();
        if (Expand)
        {
            // Content is added outside the header div, and only while expanded, so collapsing
            // removes it from the render tree rather than hiding it.
            builder.AddContent(12, ChildContent);
        }
    }

}
