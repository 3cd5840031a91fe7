using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.Autorun.Components.Pages;
using Norvilio;
using Norvilio.Identity;
using Norvilio.ObjectStorage;
using Norvilio.OneSite;
using Norvilio.OneSite.Components;
using Norvilio.OneSite.Components.Contents;
using Norvilio.OneSite.Components.Designer;
using Norvilio.OneSite.Components.Designer.Dialogs;
using Norvilio.OneSite.Components.Designer.Editors;
using Norvilio.OneSite.Contents;
using Norvilio.OneSite.Services;
using SourceGeneration.ActionDispatcher;
using StandIn.Server;
using Welrevel.Extensions.Exceptions;
using Welrevel.Extensions.Localization;

namespace Norvilio.Autorun.Tests.OneSite;

/// <summary>
/// The site list, the designer and the preview against the stand-in server, for a user who manages the
/// templates (setting TemplateManagers) and, in test code only, has paid.
/// </summary>
public class OneSiteTests : BunitContext, IAsyncLifetime
{
    WebApplication _server = null!;
    AuthState _auth = null!;
    OneSiteState _state = null!;

    static readonly UserInfo Paid = new()
    {
        Subscriptions = [new() { ModuleId = 1 }],
        Permissions = [UserPermissions.OneSiteTemplateManagedPermission],
    };

    public async Task InitializeAsync()
    {
        _server = ServerApp.Create(["--urls", "http://127.0.0.1:0", "--TemplateManagers=site@example.com"]);
        await _server.StartAsync();
        var store = _server.Services.GetRequiredService<Store>();
        store.SignUp("site@example.com", "abc123", store.SendCode("site@example.com", 1), null);
        var token = store.SignIn("password", "site@example.com", "abc123", Guid.NewGuid(), null, null).AccessToken;
        var address = _server.Urls.First();
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.RemoveAll<IStringLocalizer>();
        Services.AddLogging().AddFluentUIComponents().AddActionDispatcher().AddCompositeLocalization().AddLocalizationCommonResource().AddApiErrorHandler();
        Services.AddIdentityClient(o => o.BaseAddress = address, s => { s.AccessToken = token; s.User = Paid; });
        Services.AddObjectStorageClient(o => o.BaseAddress = address);
        Services.AddOneSiteClient(o => o.BaseAddress = address);
        _auth = Services.GetRequiredService<AuthState>();
        _state = Services.GetRequiredService<OneSiteState>();
        Render<FluentTooltipProvider>();
    }

    public new async Task DisposeAsync()
    {
        await base.DisposeAsync();
        await _server.DisposeAsync();
    }

    /// <summary>A live template whose page holds the "产品/服务矩阵" section.</summary>
    async Task<OneSiteAggregate> CreateTemplateAsync()
    {
        var template = await _state.CreateAsync("模板", null, true, null);
        var site = await template.GetSiteAsync();
        site.Pages[0].Sections.Add(TemplateFactory.SectionTemplates[1].GetSimpleData());
        await template.SaveSiteAsync(site);
        await template.SetLiveAsync(true);
        return template;
    }

    static async Task UntilAsync(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++)
            await Task.Delay(50);
        Assert.True(condition());
    }

    [Fact]
    public async Task AnUnpaidUserMeetsTheCheckAndAPaidOneCreatesASiteFromATemplate()
    {
        var template = await CreateTemplateAsync();
        _auth.User = new UserInfo();
        var unpaid = Render<SiteListView>();
        await UntilAsync(() => unpaid.FindComponents<SiteCard>().Count == 1);
        Assert.All(unpaid.FindComponents<FluentButton>().Where(x => x.Markup.Contains("新建")), x => Assert.True(x.Instance.Disabled));
        Assert.True(unpaid.FindComponent<SiteCard>().Instance.Disabled);

        _auth.User = Paid;
        var dialogs = Render<FluentDialogProvider>();
        var list = Render<SiteListView>();
        await UntilAsync(() => list.FindComponents<SiteCard>().Count == 1);
        // The dialog's task ends when it closes.
        var closed = list.InvokeAsync(() => list.FindComponents<FluentButton>().Single(x => x.Markup.Contains("基于模板创建")).Instance.OnClick.InvokeAsync());
        await UntilAsync(() => dialogs.HasComponent<SiteCreateDialog>());
        var dialog = dialogs.FindComponent<SiteCreateDialog>();
        await dialog.InvokeAsync(() => dialog.FindComponent<FluentTextInput>().Instance.ValueChanged.InvokeAsync("我的网站"));
        await dialog.InvokeAsync(() => dialog.FindComponents<FluentButton>()[0].Instance.OnClick.InvokeAsync());
        await closed;

        await UntilAsync(() => list.FindComponents<SiteCard>().Count == 2);
        var site = Assert.Single(_state.Sites);
        Assert.Equal("我的网站", site.Name);
        Assert.Equal("全场景解决方案，适配你的多元需求", ((HeaderContent)(await site.GetSiteAsync()).Pages[0].Sections[0].Contents[0]).Title?.ToString());
        Assert.Equal(template.Id, Assert.Single(_state.SiteTemplates).Id);
    }

    [Fact]
    public async Task TheDesignerAddsASectionEditsItsTextsPerLanguageAndSavesThemForTheNextVisit()
    {
        var site = await _state.CreateAsync("网站", null, false, null);
        var page = Render<SiteDesigner>(p => p.Add(x => x.Id, site.Id).Add(x => x.Template, false));
        await UntilAsync(() => page.HasComponent<PageEditView>());
        var save = page.FindComponents<FluentButton>().Single(x => x.Markup.Contains("保存"));
        Assert.True(save.Instance.Disabled);
        Assert.Contains("预览", page.Markup);
        Assert.DoesNotContain("ones:", page.Markup);

        await page.InvokeAsync(() => page.FindComponents<FluentMenuItem>().Single(x => x.Markup.Contains("关键价值展示")).Instance.OnClick.InvokeAsync());
        page.Find(".section-content").Click();
        var title = page.FindComponent<HeaderContentEditView>().FindComponents<FluentTextInput>()[0];
        await page.InvokeAsync(() => title.Instance.ValueChanged.InvokeAsync("我们的价值"));
        await page.InvokeAsync(() => page.FindComponent<FluentSelect<string, string>>().Instance.ValueChanged.InvokeAsync("en-US"));
        await page.InvokeAsync(() => page.FindComponent<HeaderContentEditView>().FindComponents<FluentTextInput>()[0].Instance.ValueChanged.InvokeAsync("Our values"));
        Assert.False(save.Instance.Disabled);
        await page.InvokeAsync(() => save.Instance.OnClick.InvokeAsync());
        Assert.True(save.Instance.Disabled);

        var again = Render<SiteDesigner>(p => p.Add(x => x.Id, site.Id).Add(x => x.Template, false));
        await UntilAsync(() => again.HasComponent<PageEditView>());
        Assert.Contains("我们的价值", again.Find(".section-title").TextContent);
        var header = (HeaderContent)(await site.GetSiteAsync()).Pages[0].Sections[0].Contents[0];
        Assert.Equal(["", "en-US"], header.Title!.Keys.Order());
        Assert.Equal("Our values", header.Title["en-US"]);
        Assert.True(again.FindComponents<FluentButton>().Single(x => x.Markup.Contains("保存")).Instance.Disabled);
    }

    [Fact]
    public async Task AnEditedSiteGoesLiveAtItsAddressOneAtATimeAndIsFoundAgainAfterARestart()
    {
        await _state.CreateAsync("一", null, false, null);
        var second = await _state.CreateAsync("二", null, false, null);
        var first = _state.Sites[0];
        var dialogs = Render<FluentDialogProvider>();
        var card = Render<SiteCard>(p => p.Add(x => x.Site, first));
        var closed = card.InvokeAsync(() => card.FindComponents<FluentMenuItem>()[0].Instance.OnClick.InvokeAsync());
        await UntilAsync(() => dialogs.HasComponent<SiteEditDialog>());
        var edit = dialogs.FindComponent<SiteEditDialog>();
        Task SaveAsync(string path) => edit.InvokeAsync(async () =>
        {
            await edit.FindComponents<FluentTextInput>()[1].Instance.ValueChanged.InvokeAsync(path);
            await edit.FindComponents<FluentButton>()[0].Instance.OnClick.InvokeAsync();
        });
        await SaveAsync("x");
        Assert.Contains("网址只能由", edit.Markup);
        await SaveAsync("my-site");
        await closed;
        Assert.Equal("https://my-site.sites.example", first.GetUrl());

        await MenuItemAsync(card, "上线");
        Assert.True(first.Live);
        var other = Render<SiteCard>(p => p.Add(x => x.Site, second));
        _ = MenuItemAsync(other, "上线");
        await UntilAsync(() => dialogs.Markup.Contains("最多只能发布1个网站"));
        Assert.False(second.Live);

        var restarted = new OneSiteState(Services.GetRequiredService<IOneSiteService>(), Services.GetRequiredService<IOneSiteTemplateService>(), _auth);
        await restarted.LoadAsync();
        Assert.Equal(["https://my-site.sites.example"], restarted.Sites.Where(x => x.Live).Select(x => x.GetUrl()));
    }

    /// <summary>
    /// Chooses a card's menu item as the browser does: its click goes up from the item, where nothing
    /// may take it (the card would open the designer), then the item acts.
    /// </summary>
    static Task MenuItemAsync(IRenderedComponent<SiteCard> card, string text)
    {
        var item = card.FindComponents<FluentMenuItem>().Single(x => x.Markup.Contains(text));
        Assert.Throws<MissingEventHandlerException>(() => card.Find($"[id='{item.Instance.Id}']").Click());
        return card.InvokeAsync(() => item.Instance.OnClick.InvokeAsync());
    }

    [Fact]
    public async Task ThePreviewShowsTheSavedPageWithoutTheDesignTools()
    {
        var site = await _state.CreateAsync("预览", null, false, null);
        var document = await site.GetSiteAsync();
        document.Pages[0].Sections.Add(TemplateFactory.SectionTemplates[4].GetSimpleData());
        await site.SaveSiteAsync(document);

        var preview = Render<PreviewView>(p => p.Add(x => x.Id, site.Id));
        await UntilAsync(() => preview.HasComponent<StatsContentRenderer>());
        Assert.Contains("用数据说话，见证实力成长", preview.Find(".section-title").TextContent);
        Assert.Empty(preview.FindAll(".design-toolbar"));
    }

    /// <summary>What the designer saves is what it loads: every template section, the texts per language, white.</summary>
    [Fact]
    public void EveryTemplateSectionSurvivesTheJsonRoundTrip()
    {
        var page = new Page { Title = "标题", Background = { Color = TailwindColor.White } };
        page.Title["en-US"] = "Title";
        foreach (var template in TemplateFactory.SectionTemplates)
            page.Sections.Add(template.GetSimpleData());
        var site = new Site { Pages = [page], Logo = new OneSiteMediaLink { Key = "hash", MediaType = OssMediaType.Video } };

        var json = JsonSerializer.SerializeToNode(site)!.ToJsonString();
        var loaded = JsonSerializer.Deserialize<Site>(json)!;

        Assert.Equal(json, JsonSerializer.Serialize(loaded));
        Assert.Same(TailwindColor.White, loaded.Pages[0].Background.Color);
        Assert.Equal(["Title", "标题"], new[] { "en-US", "fr-FR" }.Select(x => loaded.Pages[0].Title![x]));
    }
}
