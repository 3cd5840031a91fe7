/*
 * Renders a dropdown menu with one checkbox item per trace level in Levels, and keeps a
 * caller-supplied set of selected levels in step with those items. Each toggle adds the level to,
 * or removes it from, the Value set itself. It then raises ValueChanged with that same set
 * instance, so a two-way binding receives the changed object and not a copy.
 */
using Norvilio.Tracer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Shared;

public class LogLevelFilterButton : ComponentBase
{
    /// <summary>
    /// Order here is the display order of the menu items; each label is a localizer key looked up
    /// at render time, not the display text.
    /// </summary>
    private static readonly (TraceLevel Level, string Label)[] Levels =
    [
        (TraceLevel.Debug, "label.debug"),
        (TraceLevel.Info, "label.info"),
        (TraceLevel.Warning, "label.warning"),
        (TraceLevel.Error, "label.error"),
    ];

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string? Style { get; set; }

    [Parameter]
    public HashSet<TraceLevel> Value { get; set; } = [];

    [Parameter]
    public EventCallback<HashSet<TraceLevel>> ValueChanged { get; set; }

    /// <summary>
    /// Adding a level already present, or removing one that is absent, leaves the set unchanged,
    /// yet ValueChanged still fires.
    /// </summary>
    private Task OnMenuItemClick(TraceLevel item, bool check)
    {
        if (check)
        {
            Value.Add(item);
        }
        else
        {
            Value.Remove(item);
        }
        return ValueChanged.InvokeAsync(Value);
    }

    [Inject]
    IStringLocalizer Localizer { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentMenu>(0);
        // Keeps the menu open after an item is clicked, so several levels can be toggled in one
        // visit.
        builder.AddComponentParameter(19, "PersistOnItemClick", true);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(menu =>
        {
            menu.OpenComponent<FluentMenuButton>(2);
            menu.AddComponentParameter(3, "Class", Class);
            menu.AddComponentParameter(4, "Style", Style);
            menu.AddComponentParameter(5, "Appearance", ButtonAppearance.Subtle);
            menu.AddComponentParameter(6, "BackgroundColor", "var(--colorNeutralBackground3)");
            menu.AddComponentParameter(7, "ChildContent", (RenderFragment)(content => content.AddContent(8, "日志级别")));
            menu.CloseComponent();

            menu.OpenComponent<FluentMenuList>(10);
            menu.AddComponentParameter(11, "ChildContent", (RenderFragment)(list =>
            {
                foreach (var (level, label) in Levels)
                {
                    list.OpenComponent<FluentMenuItem>(12);
                    list.AddComponentParameter(13, "Role", MenuItemRole.MenuItemCheckbox);
                    list.AddComponentParameter(15, "Checked", Value.Contains(level));
                    // A null from CheckedChanged becomes false through GetValueOrDefault, so it
                    // removes the level.
                    list.AddComponentParameter(16, "CheckedChanged",
                        EventCallback.Factory.Create<bool?>(this, x => OnMenuItemClick(level, x.GetValueOrDefault())));
                    list.AddComponentParameter(17, "ChildContent", (RenderFragment)(item => item.AddContent(18, Localizer[label].Value)));
                    list.CloseComponent();
                }
            }));
            menu.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
