/*
 * Renders a drop-down menu for choosing a gender filter: no filter, male, female, and, unless
 * DisableStrictOptions is set, male or female in strict mode. The choices are flattened into one
 * CheckedIndex from 0 to 4. OnParametersSet derives it from Value, the radio items and the button
 * label read it, and Set updates it before turning it back into a GenderCondition for
 * ValueChanged. Because Set writes CheckedIndex at once, the checks and label move immediately.
 * The next parameter pass recomputes them from whatever Value the parent then holds.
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

public partial class GenderConditionMenu : ComponentBase
{
    FluentMenu? Menu;
    /// <summary>
    /// Flattens the GenderCondition into a single index so the menu can treat all choices as one
    /// radio group.
    /// </summary>
    int CheckedIndex; // 0:all, 1:male-, 2:female-, 3:male, 4:female

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string? Style { get; set; }

    [Parameter]
    public GenderCondition Value { get; set; }

    [Parameter]
    public EventCallback<GenderCondition> ValueChanged { get; set; }

    [Parameter]
    public bool DisableStrictOptions { get; set; }

    protected override void OnParametersSet()
    {
        // The mapping folds cases together. Under Filter or Strict, any gender other than Male
        // lands on the female index, and any mode other than None and Filter is handled as Strict.
        // For example, Strict with Female gives 4.
        if (Value.Mode == FilterMode.None)
        {
            CheckedIndex = 0;
        }
        else if (Value.Mode == FilterMode.Filter)
        {
            CheckedIndex = Value.Value == Gender.Male ? 1 : 2;
        }
        else
        {
            CheckedIndex = Value.Value == Gender.Male ? 3 : 4;
        }
    }

    /// <summary>
    /// A radio item reports both its check and its uncheck; only the check picks the index
    /// (0: none, 1/2: male/female, 3/4: the same strictly).
    /// </summary>
    private Task Set(int index, bool check)
    {
        // Comparing with CheckedIndex means choosing the item that is already marked raises no
        // event.
        if (!check || index == CheckedIndex)
        {
            return Task.CompletedTask;
        }

        CheckedIndex = index;
        // Turns the index back into a condition: 2 gives Filter with Female, 3 gives Strict with
        // Male. Index 0 sends the default GenderCondition, and any index above 2 is treated as
        // strict.
        return ValueChanged.InvokeAsync(index switch
        {
            0 => default,
            1 or 2 => new GenderCondition(FilterMode.Filter, index == 1 ? Gender.Male : Gender.Female),
            _ => new GenderCondition(FilterMode.Strict, index == 3 ? Gender.Male : Gender.Female),
        });
    }

    [Inject]
    IStringLocalizer Localizer { get; set; } = default!;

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
            menu.AddAttribute(7, "ChildContent", (RenderFragment)RenderButtonContent);
            menu.CloseComponent();
            menu.AddMarkupContent(13, "\n    ");
            menu.OpenComponent<FluentMenuList>(14);
            // Item starts are spaced seven apart because each RenderItem uses sequence through
            // sequence+5, leaving one slot for the markup or divider after it. The last item's
            // range (47 to 52) ends just below the reference capture at 53.
            menu.AddAttribute(15, "ChildContent", (RenderFragment)(list =>
            {
                RenderItem(list, 16, 0, "不筛选");
                list.AddMarkupContent(22, "\n        ");
                list.OpenComponent<FluentDivider>(23);
                list.CloseComponent();
                list.AddMarkupContent(24, "\n        ");
                RenderItem(list, 25, 1, "男");
                list.AddMarkupContent(31, "\n        ");
                RenderItem(list, 32, 2, "女");
                // With strict options hidden, a Value in Strict mode still sets CheckedIndex to 3
                // or 4. The button then shows the strict label while no list item is checked.
                if (!DisableStrictOptions)
                {
                    list.OpenComponent<FluentDivider>(38);
                    list.CloseComponent();
                    list.AddMarkupContent(39, "\n            ");
                    RenderItem(list, 40, 3, "男（严格匹配）");
                    list.AddMarkupContent(46, "\n            ");
                    RenderItem(list, 47, 4, "女（严格匹配）");
                }
            }));
            menu.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(53, value => Menu = (FluentMenu)value);
        builder.CloseComponent();
    }

    void RenderButtonContent(RenderTreeBuilder builder)
    {
        // Reads CheckedIndex rather than Value, so the label switches as soon as Set runs. Any
        // index outside 1 to 4 shows the no-filter label.
        switch (CheckedIndex)
        {
            case 1:
                builder.AddMarkupContent(8, "<div class=\"text-sm text-accent font-semibold\">男</div>");
                break;
            case 2:
                builder.AddMarkupContent(9, "<div class=\"text-sm text-accent font-semibold\">女</div>");
                break;
            case 3:
                builder.AddMarkupContent(10, "<div class=\"text-sm text-accent font-semibold\">男 (严格)</div>");
                break;
            case 4:
                builder.AddMarkupContent(11, "<div class=\"text-sm text-accent font-semibold\">女 (严格)</div>");
                break;
            default:
                builder.AddMarkupContent(12, "<div class=\"text-sm\">不筛选</div>");
                break;
        }
    }

    void RenderItem(RenderTreeBuilder builder, int sequence, int index, string text)
    {
        builder.OpenComponent<FluentMenuItem>(sequence);
        builder.AddComponentParameter(sequence + 1, "Role", (MenuItemRole?)MenuItemRole.MenuItemRadio);
        builder.AddComponentParameter(sequence + 2, "Checked", (bool?)(CheckedIndex == index));
        builder.AddComponentParameter(sequence + 3, "CheckedChanged",
            EventCallback.Factory.Create<bool?>(this, x => Set(index, x.GetValueOrDefault())));
        builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(sequence + 5, text)));
        builder.CloseComponent();
    }
}
