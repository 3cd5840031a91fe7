/*
 * Renders a small neutral info icon with a FluentTooltip that shows ChildContent when the icon is
 * pointed at. The tooltip locates the icon by id, so both receive the same per-instance id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components.Icons.Regular;
using Microsoft.FluentUI.AspNetCore.Components.Utilities;

namespace Norvilio.Autorun.Components.Shared;

public class TooltipIcon : ComponentBase
{
    /// <summary>
    /// The id is generated once per instance, so several TooltipIcons on one page each anchor to
    /// their own icon, and it stays the same across re-renders.
    /// </summary>
    private readonly string _id = Identifier.NewId();

    [Parameter]
    public RenderFragment ChildContent { get; set; }   
    [Inject]
    IStringLocalizer Localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentIcon<Size16.Info>>(0);
        builder.AddComponentParameter(1, "Id", _id);
        builder.AddComponentParameter(2, "Color", Color.Neutral);
        builder.AddComponentParameter(3, "Value", new Size16.Info());
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n");
        builder.OpenComponent<FluentTooltip>(5);
        // Anchor must equal the icon's Id above for the tooltip to attach to it.
        builder.AddComponentParameter(6, "Anchor", _id);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.AddContent(8, ChildContent);
        }));
        builder.CloseComponent();
    }
}
