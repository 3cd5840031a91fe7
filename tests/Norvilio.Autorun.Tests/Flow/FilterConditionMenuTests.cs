using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Shared;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Flow;
using Norvilio.SocialSdk;
using Welrevel.Extensions.Localization;

namespace Norvilio.Autorun.Tests.Flow;

/// <summary>
/// The menus that set a flow's filter conditions: what each choice stores.
/// </summary>
public class FilterConditionMenuTests : BunitContext
{
    public FilterConditionMenuTests()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.RemoveAll<IStringLocalizer>();
        Services.AddLogging().AddFluentUIComponents().AddCompositeLocalization();
    }

    private static void Check<T>(IRenderedComponent<T> menu, int index) where T : IComponent
    {
        var item = menu.FindAll("fluent-menu-item")[index];
        item.TriggerEvent("onmenuitemchange", new MenuItemEventArgs { Id = item.Id, Checked = true });
    }

    [Fact]
    public void RadioMenusStoreTheCheckedChoiceAndNotFilteredIsTheDefault()
    {
        var gender = new GenderCondition(FilterMode.Filter, Gender.Male);
        var genderMenu = Render<GenderConditionMenu>(p => p.Add(x => x.Value, gender).Add(x => x.ValueChanged, x => gender = x));
        Check(genderMenu, 4);
        Assert.Equal(new GenderCondition(FilterMode.Strict, Gender.Female), gender);
        Check(genderMenu, 0);
        Assert.Equal(default, gender);

        var flag = new BooleanCondition(FilterMode.Filter, false);
        var flagMenu = Render<BoolearnConditionMenu>(p => p.Add(x => x.Value, flag).Add(x => x.ValueChanged, x => flag = x));
        Assert.Equal("否", flagMenu.Find(".text-accent").TextContent);
        Check(flagMenu, 3);
        Assert.Equal(new BooleanCondition(FilterMode.Strict, true), flag);

        var mode = FilterMode.None;
        Check(Render<FilterModeMenu>(p => p.Add(x => x.Value, mode).Add(x => x.ValueChanged, x => mode = x)), 2);
        Assert.Equal(FilterMode.Strict, mode);
    }

    [Fact]
    public async Task DraftMenusStoreTheDraftOnConfirmAndNothingSetTurnsTheConditionOff()
    {
        var range = new RangeCondition(FilterMode.Filter, new(1, 2));
        var rangeMenu = Render<RangeConditionMenu>(p => p.Add(x => x.Value, range).Add(x => x.ValueChanged, x => range = x));
        await rangeMenu.InvokeAsync(() => rangeMenu.FindComponent<FluentNumberInput<int>>().Instance.ValueChanged.InvokeAsync(10));
        await rangeMenu.InvokeAsync(() => rangeMenu.FindComponent<FluentNumberInput<int?>>().Instance.ValueChanged.InvokeAsync(null));
        await rangeMenu.InvokeAsync(() => rangeMenu.FindComponent<FluentCheckbox>().Instance.ValueChanged.InvokeAsync(true));
        rangeMenu.FindAll("fluent-button").Last().Click();
        Assert.Equal(new RangeCondition(FilterMode.Strict, new(10, null)), range);
        await rangeMenu.InvokeAsync(() => rangeMenu.FindComponent<FluentNumberInput<int>>().Instance.ValueChanged.InvokeAsync(0));
        rangeMenu.FindAll("fluent-button").Last().Click();
        Assert.Equal(default, range);

        var active = new MaxValueCondition(FilterMode.Filter, 7);
        var activeMenu = Render<MaxValueConditionMenu>(p => p.Add(x => x.Value, active).Add(x => x.ValueChanged, x => active = x));
        await activeMenu.InvokeAsync(() => activeMenu.FindComponent<FluentCheckbox>().Instance.ValueChanged.InvokeAsync(true));
        activeMenu.FindAll("fluent-button").Last().Click();
        Assert.Equal(new MaxValueCondition(FilterMode.Strict, 7), active);
        activeMenu.FindAll("fluent-button")[^2].Click();
        Assert.Equal(default, active);

        var threshold = AutoflowGroupFilterOptions.DefaultReviewThreshold;
        var thresholdMenu = Render<ReviewThresholdFilterButton>(p => p.Add(x => x.Value, threshold).Add(x => x.ValueChanged, x => threshold = x));
        Button(thresholdMenu, "总是人工审核").Click();
        Assert.Equal(new IntegerRange(0, 100), threshold);
        Button(thresholdMenu, "直接通过").Click();
        Assert.True(threshold.IsEmpty);
        Button(thresholdMenu, "恢复默认").Click();
        await thresholdMenu.InvokeAsync(() => thresholdMenu.FindComponents<FluentNumberInput<int>>()[0].Instance.ValueChanged.InvokeAsync(80));
        Button(thresholdMenu, "action.ok").Click();
        Assert.Equal(new IntegerRange(80, 80), threshold);
    }

    private static AngleSharp.Dom.IElement Button<T>(IRenderedComponent<T> cut, string text) where T : IComponent
        => cut.FindAll("fluent-button").Last(x => x.TextContent.Contains(text));
}
