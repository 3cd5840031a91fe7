/*
 * Renders a drop-down menu button for picking one of three FilterMode values and reports the pick
 * through ValueChanged for two-way binding. The render tree is built by hand. The button label
 * follows Value, while the three radio items take their checked state from ModifyValue.
 * OnParametersSet resets ModifyValue to Value, and Set moves it as soon as an item is checked. As
 * a result, the radio marks move before the parent passes the new Value back.
 */
using Norvilio.Components;
using Norvilio.Identity.Client;
using Norvilio.MatrixFramework.Flow;
using Norvilio.SocialSdk;
using Norvilio.SocialSdk.Unofficial;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Shared;

public partial class FilterModeMenu : ComponentBase
{
    FluentMenu? Menu;
    /// <summary>
    /// Mode drawn as checked in the list; a copy of Value that Set can move ahead of the parent.
    /// </summary>
    FilterMode ModifyValue;

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string? Style { get; set; }

    [Parameter]
    public FilterMode Value { get; set; }

    [Parameter]
    public EventCallback<FilterMode> ValueChanged { get; set; }

    protected override void OnParametersSet()
    {
        // Each parameter pass discards any local pick. If the parent keeps its old Value, the next
        // pass puts the check back on that mode.
        ModifyValue = Value;
    }

    /// <summary>
    /// A radio item reports both its check and its uncheck; only the check picks the mode.
    /// </summary>
    private Task Set(FilterMode mode, bool check)
    {
        // Comparing with Value rather than ModifyValue means checking the parent's current mode
        // again raises no event.
        if (!check || mode == Value)
        {
            return Task.CompletedTask;
        }

        ModifyValue = mode;
        return ValueChanged.InvokeAsync(mode);
    }

    [Inject]
    IStringLocalizer Localizer { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentMenu>(0);
        // Sequence numbers stay fixed per position so the diff can match frames across renders.
        // RenderItem takes six numbers from its start (sequence to sequence+5), which is why the
        // items start at 14, 21 and 28, with the markup at 20 and 27 between them.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(menu =>
        {
            menu.OpenComponent<FluentMenuButton>(2);
            menu.AddComponentParameter(3, "Class", Class);
            menu.AddComponentParameter(4, "Style", Style);
            menu.AddComponentParameter(5, "BackgroundColor", "var(--colorNeutralBackground3)");
            menu.AddComponentParameter(6, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
            menu.AddAttribute(7, "ChildContent", (RenderFragment)RenderButtonContent);
            menu.CloseComponent();
            menu.AddMarkupContent(11, "\n    ");
            menu.OpenComponent<FluentMenuList>(12);
            menu.AddAttribute(13, "ChildContent", (RenderFragment)(list =>
            {
                RenderItem(list, 14, FilterMode.None, "不筛选");
                list.AddMarkupContent(20, "\n        ");
                RenderItem(list, 21, FilterMode.Filter, "筛选");
                list.AddMarkupContent(27, "\n        ");
                RenderItem(list, 28, FilterMode.Strict, "严格筛选");
            }));
            menu.CloseComponent();
        }));
        // Stores the rendered FluentMenu instance in Menu when the reference is captured.
        builder.AddComponentReferenceCapture(34, value => Menu = (FluentMenu)value);
        builder.CloseComponent();
    }

    void RenderButtonContent(RenderTreeBuilder builder)
    {
        // The label reads Value, not ModifyValue, so it changes only after the parent passes the
        // new mode back. Any mode other than None and Filter gets the third label.
        if (Value == FilterMode.None)
        {
            builder.AddMarkupContent(8, "<div class=\"text-sm\">不筛选</div>");
        }
        else if (Value == FilterMode.Filter)
        {
            builder.AddMarkupContent(9, "<div class=\"text-sm text-accent font-semibold\">筛选</div>");
        }
        else
        {
            builder.AddMarkupContent(10, "<div class=\"text-sm text-accent font-semibold\">严格筛选</div>");
        }
    }

    void RenderItem(RenderTreeBuilder builder, int sequence, FilterMode mode, string text)
    {
        builder.OpenComponent<FluentMenuItem>(sequence);
        builder.AddComponentParameter(sequence + 1, "Role", (MenuItemRole?)MenuItemRole.MenuItemRadio);
        builder.AddComponentParameter(sequence + 2, "Checked", (bool?)(ModifyValue == mode));
        builder.AddComponentParameter(sequence + 3, "CheckedChanged",
            EventCallback.Factory.Create<bool?>(this, x => Set(mode, x.GetValueOrDefault())));
        builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(sequence + 5, text)));
        builder.CloseComponent();
    }
}
