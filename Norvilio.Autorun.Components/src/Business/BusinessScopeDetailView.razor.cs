/*
 * Shows one business, picked by the numeric id in the route, as a page with a header, a tab strip
 * and the content of the active tab. OnInitialized looks the business up once in the injected
 * BusinessScopeManager and copies its regions into a local set; if no business has that id,
 * nothing is rendered. The render tree is built by hand from small RenderFragment methods, and the
 * active tab id in Tab decides which body RenderTabContent emits. Dialog handlers edit either the
 * local region set or the business itself, then save through BusinessScope's async methods, and
 * the chips, remove icons and delete button call the same methods.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;
using Norvilio.Autorun.Components;
using Norvilio.Autorun.Components.Layouts;
using Norvilio.MatrixFramework.Business;
using Welrevel.GeoNames;
using System.Globalization;
using Norvilio.Components.Dialogs;

namespace Norvilio.Autorun.Components.Business;

[Route("/business/{Id:long}")]
[Layout(typeof(MainLayout))]
public partial class BusinessScopeDetailView : ComponentBase
{
    /// <summary>
    /// Filled from the route segment; the long constraint means a non-numeric segment does not
    /// match this page at all.
    /// </summary>
    [Parameter] public long Id { get; set; }

    public BusinessScopeDetailView()
    {
    }

    /// <summary>
    /// Each Id here must equal a case label in RenderTabContent's switch; an id with no case shows
    /// an empty content area under its tab.
    /// </summary>
    private static readonly (string Id, string Header)[] TabHeaders =
    [
        ("tab-main", "业务设置"),
        ("tab-template-dm", "私信话术"),
        ("tab-template-comment", "评论话术"),
        ("tab-template-post", "发帖内容"),
        ("tab-media", "素材目录"),
    ];

    private BusinessScope Business;
    /// <summary>
    /// A separate copy of the business's regions, and the set the page displays. The region dialog
    /// edits this set directly, so it can differ from the business until SetRegion saves it or
    /// re-copies it.
    /// </summary>
    private HashSet<IRegionScope> Regions = [];
    private string Description = null;
    /// <summary>
    /// Starts on the settings tab and is replaced by FluentTabs through ActiveTabIdChanged.
    /// </summary>
    private string Tab = "tab-main";

    protected override void OnInitialized()
    {
        // Runs only once per component instance. A missing id leaves Business null, and
        // BuildRenderTree then renders nothing instead of throwing on Business.Name.
        Business = State.BusinessScopes.FirstOrDefault(x => x.Id == Id);
        if (Business != null)
        {
            Description = Business.Description;
            // The spread builds a new set, so later edits to Regions do not write through to
            // Business.Regions.
            Regions = [..Business.Regions];
        }
    }

    void ConfigureRegionDialog(DialogOptions options)
    {
        options.Header.Title = $"筛选国家或地区";
        options.Width = "800px";
        options.Modal = true;
        // The dialog receives the Regions set itself, not a copy, which is how its picks reach
        // SetRegion. The null-forgiving operator assumes the dialog service has already created
        // Parameters.
        options.Parameters!.Add("Content", Regions);
    }

    void ConfigureLanguageDialog(DialogOptions options)
    {
        options.Header.Title = $"筛选语言";
        options.Width = "600px";
        options.Modal = true;
        // Unlike the region dialog, this one receives the business's own language collection, so
        // SetLang has no local copy to reconcile.
        options.Parameters!.Add("Content", Business.Languages);
    }

    void ConfigureDescriptionDialog(DialogOptions options)
    {
        options.Header.Title = $"业务描述";
        options.Width = "1000px";
        options.Modal = true;
        // The whole business is handed over, so the edit dialog reads and writes its fields
        // directly; the main tab shows Business.Description, not the Description field.
        options.Parameters!.Add("Content", Business);
    }

    Task RemoveLanguage(CultureInfo lang)
    {

        return Business.RemoveLanguage(lang);
    }
    Task RemoveRegion(IRegionScope region)
    {
        // Removes the region from both the displayed set and the business so the chips agree with
        // the saved state without re-copying.
        Regions.Remove(region);
        return Business.RemoveRegion(region);
    }

    Task ClearLang()
    {
        return Business.ClearAllLanguage();
    }

    Task DeleteBusinessAsync()
    {
        return Business.DeleteAsync();
    }

    /// <summary>
    /// Asks for confirmation first; the callback runs only on confirm and navigates back to the
    /// list after the delete has finished, so the list page is not loaded while the business still
    /// exists.
    /// </summary>
    Task Delete() => DialogService.ConfirmDeleteAsync("删除业务", $"确定要删除业务 {Business.Name} 吗？", Localizer["action.delete"], async () =>
    {
        await DeleteBusinessAsync();
        Navigation.NavigateTo("/business");
    });

    Task SetDescription() => DialogService.ShowDialogAsync<BusinessScopeEditDialog>(ConfigureDescriptionDialog);

    /// <summary>
    /// The picker edits the page's Regions; on OK they become the business's regions (and their
    /// languages its languages), on cancel the page takes the business's regions again.
    /// </summary>
    async Task SetRegion()
    {
        // On cancel the dialog may already have changed Regions, which is why the set is re-copied
        // from the business afterwards in either case.
        var result = await DialogService.ShowDialogAsync<RegionSelectDialog>(ConfigureRegionDialog);
        if (!result.Cancelled)
        {
            await Business.SetRegionsAsync(Regions);
        }
        Regions = [.. Business.Regions];
    }

    /// <summary>
    /// The picker edits the business's languages on OK; they are saved then.
    /// </summary>
    async Task SetLang()
    {
        var result = await DialogService.ShowDialogAsync<LanguageSelectDialog>(ConfigureLanguageDialog);
        if (!result.Cancelled)
        {
            // Saves the same collection the dialog just edited in place.
            await Business.SetLanguagesAsync(Business.Languages);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Business == null)
        {
            return;
        }

        // Each RenderFragment gets its own sequence space, so the sub-fragments below can all
        // start their numbering at 0 without clashing with these.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-col h-full w-full pt-6");
        builder.AddContent(2, RenderHeader);
        builder.AddContent(3, RenderTabs);
        builder.AddContent(4, RenderTabContent);
        builder.CloseElement();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        // Four nested divs are opened for the layout: the outer container, a column, the row, and,
        // inside the row, first the name group and then the button group. The four CloseElement
        // calls at the end close them from the inside out.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "w-full max-w-4xl mx-auto px-4 flex flex-col gap-3");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex flex-col gap-3");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "flex items-center justify-between");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "flex items-center gap-4");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "text-2xl font-semibold");
        builder.AddContent(10, Business.Name);
        builder.CloseElement();
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "rounded-full bg-slate-300 px-3 py-[2px] text-[13px]");
        builder.AddContent(13, Business.BusinessType.ToString());
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "flex items-center gap-3");

        builder.OpenComponent<FluentButton>(16);
        builder.AddComponentParameter(17, "Class", "ml-1");
        builder.AddComponentParameter(18, "Appearance", ButtonAppearance.Subtle);
        builder.AddComponentParameter(19, "BackgroundColor", "transparent");
        builder.AddComponentParameter(20, "IconStart", new Icons.Regular.Size20.ArrowLeft());
        // The callback is created with this as its receiver, so the page re-renders after the
        // click is handled.
        builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigation.NavigateTo("/business")));
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(content => content.AddContent(0, "返回列表")));
        builder.CloseComponent();

        builder.OpenComponent<FluentSpacer>(23);
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(24);
        builder.AddComponentParameter(25, "Appearance", ButtonAppearance.Subtle);
        builder.AddComponentParameter(26, "BackgroundColor", "transparent");
        builder.AddComponentParameter(27, "Color", "var(--error)");
        // Delete returns a Task, so the callback awaits the whole confirm-and-delete flow.
        builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Delete));
        builder.AddAttribute(29, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<FluentIcon<Icons.Regular.Size20.Delete>>(0);
            content.AddComponentParameter(1, "Value", new Icons.Regular.Size20.Delete());
            content.AddComponentParameter(2, "Slot", "start");
            content.AddComponentParameter(3, "Color", Color.Fill);
            content.CloseComponent();
            content.AddContent(4, "删除");
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderTabs(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mt-3 w-full max-w-4xl mx-auto");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "w-full");
        builder.OpenComponent<FluentTabs>(4);
        builder.AddComponentParameter(5, "Size", TabsSize.Large);
        builder.AddComponentParameter(6, "ActiveTabId", Tab);
        // Writing Tab through an EventCallback bound to this page makes the page re-render, and
        // RenderTabContent then emits the body for the new id.
        builder.AddComponentParameter(7, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, value => Tab = value));
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(tabs =>
        {
            foreach (var (id, header) in TabHeaders)
            {
                // Every tab uses sequence 0 inside the loop; the diff matches them by position,
                // which is stable because TabHeaders is a fixed static array.
                tabs.OpenComponent<FluentTab>(0);
                tabs.AddComponentParameter(1, "Id", id);
                tabs.AddComponentParameter(2, "Header", header);
                tabs.AddComponentParameter(3, "HeaderClass", "text-base");
                tabs.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(9, "<div class=\"border-b-1 border-gray-200\"></div>");
        builder.CloseElement();
    }

    private void RenderTabContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "w-full h-full scroll-container pt-3");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "w-full max-w-4xl mx-auto px-4 pb-20");

        // Each case uses its own sequence numbers. Switching from the message tab (10) to the
        // comment tab (20) is therefore seen as a different component, so a new TextTemplateView
        // is created instead of the old one getting a new TemplateType.
        switch (Tab)
        {
            case "tab-main":
                builder.AddContent(4, RenderMainTab);
                break;
            case "tab-template-dm":
                AddTemplateView(builder, 10, TextTemplateType.Message);
                break;
            case "tab-template-comment":
                AddTemplateView(builder, 20, TextTemplateType.Comment);
                break;
            case "tab-template-post":
                AddTemplateView(builder, 30, TextTemplateType.Post);
                break;
            case "tab-media":
                builder.OpenComponent<MediaFolderView>(40);
                builder.AddComponentParameter(41, "Business", Business);
                builder.CloseComponent();
                break;
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Uses sequence numbers from the given base, so callers must leave two numbers free after it.
    /// For example, base 20 gives 20 for the component, 21 for Business and 22 for TemplateType.
    /// </summary>
    private void AddTemplateView(RenderTreeBuilder builder, int sequence, TextTemplateType templateType)
    {
        builder.OpenComponent<TextTemplateView>(sequence);
        builder.AddComponentParameter(sequence + 1, "Business", Business);
        builder.AddComponentParameter(sequence + 2, "TemplateType", templateType);
        builder.CloseComponent();
    }

    private void RenderMainTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-col gap-8 pt-4");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex flex-col gap-5");
        builder.OpenElement(4, "div");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "flex items-center justify-between");
        builder.AddMarkupContent(7, "<div class=\"text-lg text-text\">业务描述</div>");
        // transparent is set only for this button, so the other action buttons keep the default
        // background.
        builder.AddContent(8, ActionButton(new Icons.Regular.Size20.Edit(), "编辑", SetDescription, transparent: true));
        builder.CloseElement();
        builder.AddMarkupContent(9, "<div class=\"mt-1 text-muted\">业务描述用于 AI 精准识别你的业务目标群体，并辅助关键词生成</div>");
        builder.CloseElement();
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "text-text select-text");
        builder.AddContent(12, Business.Description);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(13, "<div class=\"border-t-1 border-gray-200\"></div>");
        builder.AddContent(14, RenderRegions);
        builder.AddMarkupContent(15, "<div class=\"border-t-1 border-gray-200\"></div>");
        builder.AddContent(16, RenderLanguages);

        builder.CloseElement();
    }

    private void RenderRegions(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-col gap-5");
        builder.OpenElement(2, "div");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "flex items-center justify-between");
        builder.AddMarkupContent(5, "<div class=\"text-lg text-text\">出口国家或地区</div>");
        builder.AddContent(6, ActionButton(new Icons.Regular.Size20.Edit(), "设置", SetRegion));
        builder.CloseElement();
        builder.AddMarkupContent(7, "<div class=\"mt-1 text-muted\">设置销售国家和地区有助于系统精准匹配目标人群</div>");
        builder.CloseElement();

        // Reads the local Regions, not Business.Regions, so the chips show the set as last copied
        // or edited on this page.
        if (Regions.Count == 0)
        {
            builder.AddMarkupContent(8, "<div class=\"text-muted\">尚未设置出口国家或地区</div>");
        }
        else
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "text-sm flex gap-2 flex-wrap");
            // The second OrderByDescending replaces the first as the main key, but LINQ sorting is
            // stable, so the first order still decides ties. Entries with a null SubRegionCode
            // come first; within each group, entries that are not CountryCodeInfo come before
            // countries. This gives the unordered HashSet a fixed display order.
            var ordered = Regions
                .OrderByDescending(x => x is not CountryCodeInfo)
                .OrderByDescending(x => x.SubRegionCode == null);
            foreach (var item in ordered)
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "flex gap-2 px-3 py-1 rounded-full bg-gray-200");
                // A country chip shows its short Chinese name and phone code, and a RegionCodeInfo
                // shows its Chinese name. Any other IRegionScope still gets the dismiss icon but
                // no label.
                if (item is CountryCodeInfo country)
                {
                    builder.OpenElement(13, "span");
                    builder.AddContent(14, country.CnShort);
                    builder.CloseElement();
                    builder.OpenElement(15, "span");
                    builder.AddAttribute(16, "class", "text-[13px]");
                    builder.AddContent(17, country.PhoneCode);
                    builder.CloseElement();
                }
                else if (item is RegionCodeInfo region)
                {
                    builder.OpenElement(18, "span");
                    builder.AddContent(19, region.CnName);
                    builder.CloseElement();
                }
                // foreach gives item a fresh variable on each pass, so each chip's lambda removes
                // its own region.
                builder.AddContent(20, DismissIcon(() => RemoveRegion(item)));
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderLanguages(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex flex-col gap-5");
        builder.OpenElement(2, "div");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "flex items-center justify-between");
        builder.AddMarkupContent(5, "<div class=\"text-lg text-text\">工作语言</div>");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "flex items-center gap-1");
        // The clear-all button appears only when there is something to clear. Sequence 8 is simply
        // skipped when it is absent, which Blazor allows.
        if (Business.Languages.Count > 0)
        {
            builder.AddContent(8, ActionButton(new Icons.Regular.Size20.Delete(), "全部删除", ClearLang));
        }
        builder.AddContent(9, ActionButton(new Icons.Regular.Size20.Edit(), "设置", SetLang));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(10,
            "<ul class=\"mt-1 flex flex-col gap-1 text-muted max-w-2xl\" style=\"padding-left:20px;list-style:disc\">" +
            "<li>设置目标销售人群的工作语言有助于系统精准匹配目标人群</li>" +
            "<li>小语种会在系统中会排除，当前支持全球使用度较高较广泛的57种语言</li>" +
            "<li>建议优先设置出口国家和地区，系统将自动查找所选国家地区的官方语言，当所选国家的官方语言不在系统内时，将默认用英语替代</li>" +
            "</ul>");
        builder.CloseElement();

        // Unlike the regions list, this reads the business's collection directly, because language
        // edits are made in place.
        if (Business.Languages.Count == 0)
        {
            builder.AddMarkupContent(11, "<div class=\"text-muted\">尚未设置工作语言</div>");
        }
        else
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "text-sm flex gap-2 flex-wrap");
            foreach (var language in Business.Languages)
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "flex gap-2 px-3 py-1 rounded-full bg-gray-200");
                builder.OpenElement(16, "div");
                // DisplayName depends on the culture the app runs under, so chip text can differ
                // between machines.
                builder.AddContent(17, language.DisplayName);
                builder.CloseElement();
                // Removes through the business only; there is no local language copy to keep in
                // step.
                builder.AddContent(18, DismissIcon(() => RemoveLanguage(language)));
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Builds a subtle FluentButton with a start icon and text. onClick is wrapped in an
    /// EventCallback on this page, so the page re-renders once the returned Task completes, for
    /// example after SetRegion re-copies Regions.
    /// </summary>
    private RenderFragment ActionButton(Icon icon, string text, Func<Task> onClick, bool transparent = false) => builder =>
    {
        builder.OpenComponent<FluentButton>(0);
        builder.AddComponentParameter(1, "Appearance", ButtonAppearance.Subtle);
        // Sequence 2 is emitted only when transparent is true; the later parameters keep fixed
        // numbers, so the diff still lines them up.
        if (transparent)
        {
            builder.AddComponentParameter(2, "BackgroundColor", "transparent");
        }
        builder.AddComponentParameter(3, "IconStart", icon);
        builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    };

    /// <summary>
    /// A small clickable dismiss icon for a chip. Like ActionButton, its callback re-renders this
    /// page after onDismiss's Task finishes, so the removed chip disappears.
    /// </summary>
    private RenderFragment DismissIcon(Func<Task> onDismiss) => builder =>
    {
        builder.OpenComponent<FluentIcon<Icons.Regular.Size12.Dismiss>>(0);
        builder.AddComponentParameter(1, "Value", new Icons.Regular.Size12.Dismiss());
        builder.AddComponentParameter(2, "Class", "cursor-pointer");
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onDismiss));
        builder.CloseComponent();
    };

    [Inject]
    NavigationManager Navigation { get; set; }

    [Inject]
    IDialogService DialogService { get; set; }

    /// <summary>
    /// Holds the list that OnInitialized searches by id; this page reads it only there.
    /// </summary>
    [Inject]
    BusinessScopeManager State { get; set; }

    /// <summary>
    /// Supplies the text of the delete confirmation button through the key "action.delete".
    /// </summary>
    [Inject]
    Microsoft.Extensions.Localization.IStringLocalizer Localizer { get; set; }

}
