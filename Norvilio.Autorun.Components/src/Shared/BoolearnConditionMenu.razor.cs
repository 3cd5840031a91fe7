using Norvilio.MatrixFramework.Flow;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Shared;

/// <summary>
/// Picks a yes/no condition: not filtered, yes or no, and (unless DisableStrictOptions) yes or no
/// strictly, where an unknown value fails.
/// </summary>
public partial class BoolearnConditionMenu : ComponentBase
{
    int CheckedIndex; // 0:all, 1:yes, 2:no, 3:yes (strict), 4:no (strict)

    static readonly string[] Labels = ["不筛选", "是", "否", "是 (严格)", "否 (严格)"];

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string? Style { get; set; }

    [Parameter]
    public BooleanCondition Value { get; set; }

    [Parameter]
    public EventCallback<BooleanCondition> ValueChanged { get; set; }

    [Parameter]
    public bool DisableStrictOptions { get; set; }

    protected override void OnParametersSet()
    {
        CheckedIndex = Value.Mode == FilterMode.None ? 0 : (Value.Mode == FilterMode.Strict ? 3 : 1) + (Value.Value ? 0 : 1);
    }

    /// <summary>
    /// A radio item reports both its check and its uncheck; only the check picks the index.
    /// </summary>
    private Task Set(int index, bool check)
    {
        if (!check || index == CheckedIndex)
        {
            return Task.CompletedTask;
        }

        CheckedIndex = index;
        return ValueChanged.InvokeAsync(index == 0 ? default : new BooleanCondition(index < 3 ? FilterMode.Filter : FilterMode.Strict, index % 2 == 1));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentMenu>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(menu =>
        {
            menu.OpenComponent<FluentMenuButton>(2);
            menu.AddComponentParameter(3, "Class", Class);
            menu.AddComponentParameter(4, "Style", Style);
            menu.AddComponentParameter(5, "Appearance", (ButtonAppearance?)ButtonAppearance.Subtle);
            menu.AddComponentParameter(6, "BackgroundColor", "var(--colorNeutralBackground3)");
            menu.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(8, CheckedIndex == 0
                    ? "<div class=\"text-sm\">不筛选</div>"
                    : $"<div class=\"text-sm text-accent font-semibold\">{Labels[CheckedIndex]}</div>")));
            menu.CloseComponent();
            menu.OpenComponent<FluentMenuList>(9);
            menu.AddAttribute(10, "ChildContent", (RenderFragment)(list =>
            {
                for (var index = 0; index < (DisableStrictOptions ? 3 : Labels.Length); index++)
                {
                    var item = index;
                    list.OpenComponent<FluentMenuItem>(11);
                    list.AddComponentParameter(12, "Role", (MenuItemRole?)MenuItemRole.MenuItemRadio);
                    list.AddComponentParameter(13, "Checked", (bool?)(CheckedIndex == item));
                    list.AddComponentParameter(14, "CheckedChanged",
                        EventCallback.Factory.Create<bool?>(this, x => Set(item, x.GetValueOrDefault())));
                    list.AddAttribute(15, "ChildContent", (RenderFragment)(content => content.AddContent(16, Labels[item])));
                    list.CloseComponent();
                }
            }));
            menu.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
