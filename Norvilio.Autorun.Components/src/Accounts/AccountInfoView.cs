/*
 * Shows an account's details as two stacked cards. One card holds the account's properties and an
 * edit button. The other holds its browser environment, or a localized notice when no browser is
 * bound. BuildRenderTree lays out the wrapper and passes each card its content through the
 * RenderAccountCard and RenderBrowserCard delegates. The buttons open edit dialogs through
 * IDialogService extension methods, passing the same Account or Browser object that the cards
 * display.
 */
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Browser;
using Norvilio.MatrixFramework.Components;
using Norvilio.MatrixFramework.Components.Accounts;
using Norvilio.MatrixFramework.Components.Browser;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;
using Welrevel.Extensions.Blazor;

namespace Norvilio.Autorun.Components.Accounts;

public class AccountInfoView : StateComponentBase
{
    [Parameter]
    public MatrixAccount Account { get; set; }

    [Parameter]
    public string? Class { get; set; }

    [Parameter]
    public string? Style { get; set; }

    [Inject]
    private MatrixState State { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; }

    [Inject]
    private IStringLocalizer Localizer { get; set; }

    protected override void OnInitialized()
    {
        // Account reaches the base class's Watch only here, so a different Account supplied later
        // as a parameter is never passed to it.
        Watch(Account);
    }

    private Task EditAccount()
    {
        // The dialog task is returned so that the EventCallback built with this component as
        // receiver can await it before re-rendering.
        return DialogService.ShowAccountEditDialogAsync(Localizer["action.edit"], Account);
    }

    private Task EditBrowser()
    {
        // This check covers direct calls; in the rendered page, the button that calls this only
        // exists when a browser is bound.
        if (Account.Browser is null)
        {
            return Task.CompletedTask;
        }

        return DialogService.ShowBrowserEditDialogAsync("修改环境参数", Account.Browser);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The raw style block applies to every td in the document, making table cell text
        // selectable so values can be copied.
        builder.AddMarkupContent(0, "<style>\r\n    td {\r\n        user-select: text;\r\n    }\r\n</style>\r\n");

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "flex flex-col gap-6 max-w-4xl mx-auto " + Class);
        builder.AddAttribute(3, "style", Style);

        // Each card's content is a method group cast to RenderFragment. The two methods use their
        // own sequence ranges, 6 to 22 and 26 to 42, so every sequence value in the class stays
        // distinct.
        builder.OpenComponent<FluentCard>(4);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderAccountCard);
        builder.CloseComponent();

        builder.OpenComponent<FluentCard>(24);
        builder.AddAttribute(25, "ChildContent", (RenderFragment)RenderBrowserCard);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderAccountCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "flex flex-col");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "flex items-center justify-between");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "text-lg font-semibold");
        builder.AddContent(12, (string)Localizer["mtx:label.account.info"]);
        builder.CloseElement();

        builder.OpenComponent<FluentButton>(14);
        // Passing this as the receiver makes Blazor re-render this component once the edit dialog
        // task completes.
        builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EditAccount));
        builder.AddComponentParameter(16, "Appearance", ButtonAppearance.Subtle);
        builder.AddComponentParameter(17, "IconStart", new Icons.Regular.Size20.Edit());
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(content => content.AddContent(19, (string)Localizer["action.edit"])));
        builder.CloseComponent();

        builder.CloseElement();

        builder.AddMarkupContent(20, "<div class=\"border-b-1 my-4 border-gray-200\"></div>");

        builder.OpenComponent<AccountPropertyList>(21);
        builder.AddComponentParameter(22, "Account", Account);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderBrowserCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "flex flex-col");

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "flex items-center justify-between");
        builder.AddMarkupContent(30, "<div class=\"text-lg font-semibold\">环境信息</div>");

        // Account.Browser is checked separately for the button and for the body. With no browser,
        // the header shows only the title and the body shows the unbound message.
        if (Account.Browser is not null)
        {
            builder.OpenComponent<FluentButton>(31);
            builder.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EditBrowser));
            builder.AddComponentParameter(33, "Appearance", ButtonAppearance.Subtle);
            builder.AddComponentParameter(34, "IconStart", new Icons.Regular.Size20.Settings());
            builder.AddAttribute(35, "ChildContent", (RenderFragment)(content => content.AddContent(36, (string)Localizer["label.settings"])));
            builder.CloseComponent();
        }

        builder.CloseElement();

        builder.AddMarkupContent(37, "<div class=\"border-b-1 my-4 border-gray-200\"></div>");

        if (Account.Browser is null)
        {
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "text-muted");
            builder.AddContent(40, (string)Localizer["mtx:label.browser.env.unbind"]);
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<BrowserPropertyList>(41);
            // The explicit cast narrows Account.Browser to MatrixBrowser for the list's Browser
            // parameter.
            builder.AddComponentParameter(42, "Browser", (MatrixBrowser)Account.Browser);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }
}
