/*
 * Renders a Fluent UI dropdown menu that lists the flows held by the injected AutoflowManager and
 * reports the user's choice to the parent. BuildRenderTree opens a FluentMenu whose content comes
 * from RenderMenu. RenderMenu emits a menu button that shows the current selection through
 * RenderSelection, followed by a 300px list of items from RenderFlowList. Clicking an item runs
 * SelectedFlowChanged, which stores the flow in SelectedItem and raises SelectedItemChanged so the
 * parent can bind the selection two-way.
 */
using Norvilio.Components;
using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Flow;

public class AutoflowSelectMenu : ComponentBase
{
    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public Autoflow? SelectedItem { get; set; }

    [Parameter]
    public EventCallback<Autoflow> SelectedItemChanged { get; set; }

    /// <summary>
    /// Compares by Id rather than by reference, so clicking a flow whose Id matches the current
    /// selection returns a completed task and raises no event. When SelectedItem is null, the new
    /// flow is always taken.
    /// </summary>
    Task SelectedFlowChanged(Autoflow flow)
    {
        if (SelectedItem?.Id == flow.Id)
        {
            return Task.CompletedTask;
        }
        // Sets the parameter locally so the button shows the new choice even if the parent does
        // not pass the value back.
        SelectedItem = flow;
        return SelectedItemChanged.InvokeAsync(flow);
    }


    [Inject]
    AutoflowManager State { get; set; } = null!;


    [Inject]
    IStringLocalizer Localizer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentMenu>(0);
        builder.AddComponentParameter(1, "Class", Class);
        // The child content is a method-group RenderFragment, so the selection and the list are
        // rebuilt from current state each time this component renders.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderMenu);
        builder.CloseComponent();
    }

    void RenderMenu(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentMenuButton>(3);
        builder.AddComponentParameter(4, "Class", "w-full");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderSelection);
        builder.CloseComponent();
        // Sequence numbers stay constant per call site instead of counting emitted frames, which
        // Blazor's diffing relies on. Any added call needs its own number.
        builder.AddMarkupContent(23, "\r\n    ");
        builder.OpenComponent<FluentMenuList>(24);
        builder.AddComponentParameter(25, "Style", "width:300px");
        builder.AddAttribute(26, "ChildContent", (RenderFragment)RenderFlowList);
        builder.CloseComponent();
    }

    void RenderSelection(RenderTreeBuilder builder)
    {
        // With no selection, static placeholder markup replaces the icon and labels.
        if (SelectedItem is null)
        {
            builder.AddMarkupContent(6, "<div class=\"text-sm text-muted\">请选择流程</div>");
            return;
        }

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "flex gap-2 items-center");

        builder.OpenComponent<FluentIcon<Icon>>(9);
        builder.AddComponentParameter(10, "Style", "display:flex");
        // The icon is looked up by the flow's PlatformId, and RenderFlowList uses the same lookup
        // for each item's IconStart.
        builder.AddComponentParameter(11, "Value", SocialPlatformIcons.Colored.GetIcon(SelectedItem.PlatformId));
        builder.AddComponentParameter(12, "Color", (Color?)Color.Neutral);
        builder.AddComponentParameter(13, "Slot", "start");
        builder.CloseComponent();

        builder.AddMarkupContent(14, "\r\n                ");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "px-2 text-xs rounded-full border-1 border-slate-300 bg-slate-100");
        builder.AddAttribute(17, "slot", "end");
        builder.AddContent(18, SelectedItem.BusinessScope.BusinessType.ToString());
        builder.CloseElement();
        builder.AddMarkupContent(19, "\r\n                ");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "font-semibold");
        builder.AddContent(22, SelectedItem.BusinessScope.Name);
        builder.CloseElement();

        builder.CloseElement();
    }

    void RenderFlowList(RenderTreeBuilder builder)
    {
        // Sorting by PlatformId groups items of the same platform together. An empty Flows
        // collection renders an empty list.
        foreach (var item in State.Flows.OrderBy(x => x.PlatformId))
        {
            builder.OpenComponent<FluentMenuItem>(27);
            builder.AddComponentParameter(28, "Class", "h-9 w-full px-2");
            builder.AddComponentParameter(29, "OnClick",
                EventCallback.Factory.Create<MenuItemEventArgs>(this, () => SelectedFlowChanged(item)));
            builder.AddComponentParameter(30, "IconStart", SocialPlatformIcons.Colored.GetIcon(item.PlatformId));
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(32, "div");
                content.AddAttribute(33, "class", "px-2 text-xs rounded-full border-1 border-slate-300 bg-slate-100");
                content.AddAttribute(34, "slot", "end");
                content.AddContent(35, item.BusinessScope.BusinessType.ToString());
                content.CloseElement();
                content.AddMarkupContent(36, "\r\n                ");
                content.AddContent(37, item.BusinessScope.Name);
            }));
            builder.CloseComponent();
        }
    }
}
