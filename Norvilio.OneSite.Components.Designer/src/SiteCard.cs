/*
 * A Blazor card for one site that lets the user switch it live or offline, edit it, delete it,
 * create a new site from it, open its designer or open its URL. Each action reads the injected
 * state and either shows a dialog through the dialog service or calls the site's own async
 * methods. Before opening anything, the live and create actions check limits against State.Sites.
 */
namespace Norvilio.OneSite.Components.Designer;

using Norvilio.Components;
using Norvilio.Components.Actions;
using Norvilio.Components.Dialogs;
using Norvilio.OneSite.Components.Designer.Dialogs;
using Norvilio.Identity;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Filled.Size24;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;
using Welrevel.Extensions.Blazor;
using Size20 = Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;

public partial class SiteCard: StateComponentBase
{
    [Inject]
    AuthState Auth { get; set; } = null!;
    [Inject]
    OneSiteState State { get ; set; } = null!;

    [Inject]
    NavigationManager Navigation { get; set; } = null!;

    [Inject]
    IDialogService DialogService { get; set; } = null!;

    [Inject]
    IStringLocalizer Localizer { get; set; } = null!;

    [Parameter]
    public OneSiteAggregate Site { get; set; } = null!;

    [Parameter]
    public bool Disabled { get; set; } = false;

    bool MenuOpen;

    // 切换上线/下线状态
    private Task SetLive()
    {
        // status is the opposite of the current state, and only switching a non-template site on
        // is checked.
        var status = !Site.Live;
        
        // 上线检查 - 如果是模板不需要检查
        if (!Site.IsTemplate && status)
        {
            // Site itself is offline here, so the count covers only other sites; one live site
            // (onlineCount 1) is enough to show the info dialog instead of calling SetLiveAsync.
            var onlineCount = State.Sites.Count(x => x.Live);
            if (onlineCount >= 1)
            {
                return DialogService.ShowInfoAsync(
                    "最多只能发布1个网站，如需更多请联系管理员。",
                    "发布网站",
                    Localizer["action.close"]);
            }
        }

        return Site.SetLiveAsync(status);
    }

    // 编辑网站
    private Task Edit()
    {
      return  DialogService.ShowDialogAsync<SiteEditDialog>(options =>
        {
            options.Header.Title = Localizer["action.edit"];
            options.Width = "600px";
            options.Modal = true;
            // The dialog gets this same Site object as its Content.
            options.Parameters.Add(nameof(SiteEditDialog.Content), Site);
        });
    }

    // 删除网站
    private Task Delete()
    {
        // DeleteAsync runs only through the callback, after the user confirms.
        return DialogService.ConfirmDeleteAsync(Localizer["action.delete"],
            $"确认将要删除网站 {Site.Name}， 一旦删除将无法恢复，请确认操作",
            Localizer["action.delete"], () => Site.DeleteAsync());
    }

    // 基于模板创建网站
    private Task Create()
    {
        // 创建网站数量限制检查
        if (State.Sites.Count >= 3)
        {
            // With three or more sites already in State, the create dialog is not opened.
            return DialogService.ShowInfoAsync(
                "最多只能创建3个网站，如需更多请联系管理员。",
                "新建网站",
                Localizer["action.close"]);
        }
        return DialogService.ShowDialogAsync<SiteCreateDialog>(options =>
        {
            options.Header.Title = Localizer["action.create"];
            // This card's site id becomes the new site's template id.
            options.Parameters.Add(nameof(SiteCreateDialog.Content), new SiteCreateDialog.SiteCreateOptions()
            {
                TemplateId = this.Site.Id
            });
        });
    }

    void Design()
    {
        // A disabled card ignores design clicks, and a template site also needs the
        // template-management permission.
        if (Disabled) return;
        // 检查模板管理员权限
        if (Site.IsTemplate && !Auth.User.HasOneSiteTemplateManagedPermission) return;
        // The route carries the site id and then the IsTemplate flag.
        Navigation.NavigateTo($"/onesite/{Site.Id}/{Site.IsTemplate}");
    }

    // 打开网站预览链接
    void OpenUrl()
    {
        var url = Site.GetUrl();
        // When GetUrl returns null, no action is dispatched.
        if (url != null)
        {
            Dispatcher.Notify(new OpenWindowAction(url, true));
        }
    }
}
