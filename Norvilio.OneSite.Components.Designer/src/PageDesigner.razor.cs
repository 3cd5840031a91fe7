/*
 * Code-behind for a Blazor page designer. On initialization it loads a site from Define, edits the
 * site's first page, and builds a RenderState shared with the rendered components. Those
 * components raise add, remove and move events on RenderState, and the handlers here change the
 * page's sections, section contents or grid items and then re-render. Site changes and selection
 * changes also trigger a re-render. Save hands the whole Site back to Define.
 */
using Norvilio.Identity;
using Norvilio.OneSite.Contents;
using Microsoft.AspNetCore.Components;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using SourceGeneration.ActionDispatcher;
using SourceGeneration.ChangeTracking;
using System.ComponentModel;

namespace Norvilio.OneSite.Components.Designer;


public partial class PageDesigner : IDisposable
{
    /// <summary>
    /// Supplies the site on initialization and receives it on save, so it must be set before
    /// OnInitializedAsync runs.
    /// </summary>
    [Parameter]
    public OneSiteAggregate Define { get; set; } = null!;
    [Inject]
    private NavigationManager Navigation { get; set; } = null!;
    [Inject]
    private AuthState Auth { get; set; } = null!;
    [Inject]
    private IDialogService DialogService { get; set; } = null!;
    [Inject]
    private IActionSubscriber Subsrciber { get; set; } = null!;
    [Inject]
    private IStringLocalizer Localizer { get; set; } = null!;

    Site Site = null!;
    Page Page = null!;
    RenderState RenderState = null!;
    /// <summary>
    /// View mode 0 is design mode: ViewModeChanged turns RenderState.DesignMode on only for 0.
    /// </summary>
    int ViewMode = 0;

    /// <summary>
    /// Casts Site to IChangeTracking and reports its IsChanged flag, so the value reflects edits
    /// that the change tracking records on the site.
    /// </summary>
    bool HasChange => ((IChangeTracking)Site).IsChanged;

    protected override async Task OnInitializedAsync()
    {
        Site = await Define.GetSiteAsync();
        // Only the first page is edited, so the site needs at least one page.
        Page = Site.Pages[0];
        // Links the page back to its site before both are passed to RenderState.
        Page.Site = Site;
        // DesignMode starts as true to match the initial ViewMode of 0.
        RenderState = new RenderState
        {
            Site = Site,
            Page = Page,
            TenantId = Define.TenantId,
            DesignMode = true,
            IsTemplate = Define.IsTemplate
        };
        // Child components raise these events, and the handlers below change the model that this
        // component owns.
        RenderState.SelectedComponentChanged += StateHasChanged;
        RenderState.OnComponentAdded += AddTo;
        RenderState.OnComponentRemoved += Remove;
        RenderState.OnMoveUp += MoveUp;
        RenderState.OnMoveDown += MoveDown;
        Site.Changed += StateHasChanged;
    }

    /// <summary>
    /// Removes the Site.Changed and SelectedComponentChanged handlers that were added in
    /// OnInitializedAsync.
    /// </summary>
    public void Dispose()
    {
        Site.Changed -= StateHasChanged;
        RenderState.SelectedComponentChanged -= StateHasChanged;
    }

    #region 操作方法
    /// <summary>
    /// Saves the whole Site object, including every change made to Page through it.
    /// </summary>
    Task Save() => Define.SaveSiteAsync(Site);

    void Exit()
    {
        Navigation.NavigateTo("/onesite");
    }

    /// <summary>
    /// 选择页面
    /// </summary>
    void SelectPage()
    {
        // Clearing the component selection leaves the page itself as the selected target.
        RenderState.SelectedComponent = null;
    }

    /// <summary>
    /// 修改视图模式
    /// </summary>
    /// <param name="viewMode"></param>
    void ViewModeChanged(int viewMode)
    {
        ViewMode = viewMode;
        // For example, viewMode 1 sets DesignMode to false.
        RenderState.DesignMode = viewMode == 0;
    }
    #endregion

    #region 添加内容
    /// <summary>
    /// 添加板块
    /// </summary>
    void AddSection(SectionTemplate? template)
    {
        // A null template adds an empty Section. Otherwise the section built by the template's
        // GetSimpleData is added. In both cases it goes at the end of the page.
        if (template == null) //添加空白板块
        {
            Page.Sections.Add(new Section());
        }
        else
        {
            Page.Sections.Add(template.GetSimpleData());
        }
    }

    /// <summary>
    /// 添加内容
    /// </summary>
    /// <param name="section"></param>
    /// <param name="template"></param>
    void AddSectionContent(Section section, SectionContentTemplate template)
    {
        // The new content is added at the end of the section's Contents.
        section.Contents.Add(template.GetSimpleData());
    }
    #endregion

    #region 编辑视图
    /// <summary>
    /// 内容对应的编辑视图
    /// </summary>
    /// <param name="content"></param>
    /// <returns></returns>
    Type? GetContentEditViewType(SectionContent content) => content switch
    {
        ContactsContent => typeof(Editors.ContactsContentEditView),
        MediaContent => typeof(Editors.MediaContentEditView),
        GridContent => typeof(Editors.GridContentEditView),
        StatsContent => typeof(Editors.StatsContentEditView),
        LogoCloudContent => typeof(Editors.LogoCloudContentEditView),
        HeaderContent => typeof(Editors.HeaderContentEditView),
        TextContent => typeof(Editors.TextContentEditView),
        _ => null
    };

    /// <summary>
    /// 板块数据项对应的编辑视图
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    Type? GetSectionItemEditViewType(IGridItem item) => item switch
    {
        GridItem => typeof(Editors.GridItemEditView),
        LogoItem => typeof(Editors.LogoItemEditView),
        _ => null
    };
    #endregion

    #region 删除组件
    /// <summary>
    /// 删除组件
    /// </summary>
    /// <param name="component"></param>
    void Remove(IOneSiteComponent component)
    {
        // Checks the types in order: Section, then SectionContent, then IGridItem. If a removed
        // component was selected, the selection moves to its parent: a section clears the
        // selection, a content selects its Section, and a grid item selects its Grid. Any other
        // type is left unchanged.
        if (component is Section section)
        {
            Page.Sections.Remove(section);
            if (RenderState.SelectedComponent == component)
            {
                RenderState.SelectedComponent = null;
            }
        }
        else if (component is SectionContent content)
        {
            content.Section.Contents.Remove(content);
            if (RenderState.SelectedComponent == component)
            {
                RenderState.SelectedComponent = content.Section;
            }
        }
        else if (component is IGridItem item)
        {
            item.Grid.Remove(item);
            if (RenderState.SelectedComponent == component)
            {
                RenderState.SelectedComponent = item.Grid;
            }
        }
        // Re-renders after every call, even when nothing was removed.
        StateHasChanged();
    }
    #endregion

    #region 添加内容项
    /// <summary>
    /// 添加内容项
    /// </summary>
    /// <param name="component"></param>
    void AddTo(IOneSiteComponent component)
    {
        // Only GridContent and LogoCloudContent get new items. Other component types cause only a
        // re-render.
        if (component is GridContent grid)
        {
            // The grid is cast to SectionContent to read its Template, so that the new item
            // matches the grid's layout.
            grid.Items.Add(TemplateFactory.CreateGridItem(((SectionContent)grid).Template));
        }
        else if (component is LogoCloudContent logoCloud)
        {
            logoCloud.Items.Add(TemplateFactory.CreateLogoItem());
        }
        StateHasChanged();
    }
    #endregion

    #region 交换下标

    /// <summary>
    /// 向上移动
    /// </summary>
    /// <param name="component"></param>
    void MoveUp(IOneSiteComponent component)
    {
        // Moves the section one place up by removing it and inserting it again. For example, index
        // 2 is removed and reinserted at 1, which swaps it with the section before it. An index of
        // 0 (already first) or -1 (not found) changes nothing.
        if (component is Section section)
        {
            int index = Page.Sections.IndexOf(section);
            if (index > 0)
            {
                Page.Sections.RemoveAt(index);
                Page.Sections.Insert(index - 1, section);
            }
        }
        else if (component is SectionContent content)
        {
            int index = content.Section.Contents.IndexOf(content);
            if (index > 0)
            {
                content.Section.Contents.RemoveAt(index);
                content.Section.Contents.Insert(index - 1, content);
            }
        }
        // Only sections and section contents are reordered. Other components just cause a
        // re-render.
        StateHasChanged();
    }
    /// <summary>
    /// 向下移动
    /// </summary>
    /// <param name="component"></param>
    void MoveDown(IOneSiteComponent component)
    {
        if (component is Section section)
        {
            int index = Page.Sections.IndexOf(section);
            // The last element stays where it is. For example, with Count 3, index 1 is reinserted
            // at 2, but index 2 does not move.
            if (index < Page.Sections.Count - 1)
            {
                Page.Sections.RemoveAt(index);
                Page.Sections.Insert(index + 1, section);
            }
        }
        else if (component is SectionContent content)
        {
            int index = content.Section.Contents.IndexOf(content);
            if (index < content.Section.Contents.Count - 1)
            {
                content.Section.Contents.RemoveAt(index);
                content.Section.Contents.Insert(index + 1, content);
            }
        }
        // Re-renders whether or not anything moved.
        StateHasChanged();
    }
    #endregion
}
