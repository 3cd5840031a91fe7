/*
 * Dialog body that explains virtual demo accounts and offers a single button. The button creates
 * ten of them through MatrixState and then closes the hosting dialog. While
 * CreateVirtualAccountsAsync is in flight, Running disables the button so it cannot be pressed
 * again mid-run.
 */
using Norvilio.MatrixFramework;
using Norvilio.ObjectStorage;
using Norvilio.SocialSdk;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Welrevel.Extensions.Blazor;

namespace Norvilio.Autorun.Components.Accounts;

public partial class VirtualAccountCreateDialog:ComponentBase
{
    [CascadingParameter] public Microsoft.FluentUI.AspNetCore.Components.IDialogInstance? DialogInstance { get; set; }
  
    /// <summary>
    /// Read at render time as the button's Disabled value; ComponentBase re-renders after the
    /// handler's first await, so the button shows as disabled during creation.
    /// </summary>
    bool Running;
    
    [Inject] private MatrixState State { get; set; } = null!;
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;

    private async Task Create()
    {
        Running = true;
        try
        {
            // The count 10 is fixed here and repeated in the ActionTemplate message, so both must
            // change together.
            await State.CreateVirtualAccountsAsync(10);
        }
        finally
        {
            // Reset in finally so a failed creation re-enables the button; the exception then
            // skips the close below and leaves the dialog open.
            Running = false;
        }
        // Without a cascaded dialog instance, the accounts are still created but no dialog is
        // closed.
        if (DialogInstance is not null)
            await DialogInstance.CloseAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentDialogBody>(0);
        __builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(body =>
            body.AddMarkupContent(2,
                "<div class=\"flex flex-col text-sm gap-3\"><div class=\"flex flex-col gap-2\">" +
                "<p>虚拟社媒为系统内置演示平台，不连接任何真实社交网络，不会产生真实外网请求。</p>" +
                "<p>虚拟账号用于完整体验账号池、任务调度、自动化流程等全部业务。</p>" +
                "<p>虚拟账号采集产生的数据均为模拟生成，创建后直接体验完整操作流程，无需配置真实第三方账号。</p>" +
                "</div></div>")));
        __builder.AddComponentParameter(3, "ActionTemplate", (RenderFragment)(actions =>
        {
            actions.OpenElement(4, "div");
            actions.AddAttribute(5, "class", "flex w-full items-center justify-between");
            actions.AddMarkupContent(6, "<div class=\"text-sm text-success\">确认后将自动创建 10个 虚拟账号</div>");

            actions.OpenComponent<Microsoft.FluentUI.AspNetCore.Components.FluentButton>(7);
            actions.AddComponentParameter(8, "Appearance", Microsoft.FluentUI.AspNetCore.Components.ButtonAppearance.Primary);
            actions.AddComponentParameter(9, "Disabled", Running);
            actions.AddComponentParameter(10, "Class", "w-25");
            actions.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Create));
            actions.AddComponentParameter(12, "ChildContent", (RenderFragment)(label => label.AddMarkupContent(13, "创建")));
            actions.CloseComponent();

            actions.CloseElement();
        }));
        __builder.CloseComponent();
    }
}
