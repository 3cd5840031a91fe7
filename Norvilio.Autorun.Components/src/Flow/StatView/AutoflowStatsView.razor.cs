/*
 * Picks which statistics categories a flow's stats view offers and tracks the selected one.
 * OnInitialized chooses one of four fixed label tables from two facts about Flow: whether its
 * platform supports location search and whether its business type is B2C. ChangeView then stores
 * the picked key in CategoryIndex.
 */
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Omni;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Flow.StatView;

public partial class AutoflowStatsView : ComponentBase
{
    [Parameter, EditorRequired] public Autoflow Flow { get; set; }

    /// <summary>
    /// Holds a key of Categories, not a list position; it starts at 0, a key that every table has.
    /// </summary>
    private int CategoryIndex;

    private Dictionary<int, string> Categories;

    /// <summary>
    /// Keys are fixed ids shared by all four tables, so the key sets have gaps: the B2B tables omit
    /// 5 and the non-region tables omit 3. For example, B2BCategories holds 0, 1, 2, 4, 6, 7 and 8.
    /// </summary>
    private static readonly Dictionary<int, string> B2CRegionCategories = new()
    {
        { 0, "搜索词条统计" },
        { 1, "搜索类型统计" },
        { 2, "搜索语言统计" },
        { 3, "搜索地区统计" },
        { 4, "筛选拒绝统计（同行）" },
        { 5, "筛选拒绝统计（客户）" },
        { 6, "筛选分段统计（AI）" },
        { 7, "截流博主统计" },
        { 8, "截流类型统计" },
    };

    private static readonly Dictionary<int, string> B2BRegionCategories = new()
    {
        { 0, "搜索词条统计" },
        { 1, "搜索类型统计" },
        { 2, "搜索语言统计" },
        { 3, "搜索地区统计" },
        { 4, "筛选拒绝统计" },
        { 6, "筛选分段统计（AI）" },
        { 7, "截流博主统计" },
        { 8, "截流类型统计" },
    };

    private static readonly Dictionary<int, string> B2CCategories = new()
    {
        { 0, "搜索词条统计" },
        { 1, "搜索类型统计" },
        { 2, "搜索语言统计" },
        { 4, "筛选拒绝统计（同行）" },
        { 5, "筛选拒绝统计（客户）" },
        { 6, "筛选分段统计（AI）" },
        { 7, "截流博主统计" },
        { 8, "截流类型统计" },
    };

    private static readonly Dictionary<int, string> B2BCategories = new()
    {
        { 0, "搜索词条统计" },
        { 1, "搜索类型统计" },
        { 2, "搜索语言统计" },
        { 4, "筛选拒绝统计" },
        { 6, "筛选分段统计（AI）" },
        { 7, "截流博主统计" },
        { 8, "截流类型统计" },
    };

    protected override void OnInitialized()
    {
        // Any business type other than B2C falls to the B2B tables.
        if (Flow.PlatformSupports.SupportLocationSearch)
            Categories = Flow.BusinessScope.BusinessType == BusinessType.B2C ? B2CRegionCategories : B2BRegionCategories;
        else
            Categories = Flow.BusinessScope.BusinessType == BusinessType.B2C ? B2CCategories : B2BCategories;
    }

    private void ChangeView(int index)
    {
        CategoryIndex = index;
    }

    [Inject]
    private IStringLocalizer Localizer { get; set; }
}
