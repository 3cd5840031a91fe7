/*
 * Builds a Fluent UI menu by hand through RenderTreeBuilder calls. A transparent, accent-coloured
 * send button opens a list with one item for each business scope held by the injected
 * BusinessScopeManager, followed by a divider and a static block for custom publishing. Choosing
 * an item opens a modal publish dialog for that scope, with no parameters and edit mode off.
 */
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Business;
using Norvilio.MatrixFramework.Flow;
using Norvilio.MatrixFramework.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;
using Welrevel.Utils;

namespace Norvilio.Autorun.Components.Publish;

public partial class PublishMenuButton : ComponentBase
{
    [Inject] MatrixTaskScheduler TaskState { get; set; } = null!;
    [Inject] BusinessScopeManager State { get; set; } = null!;
    [Inject] AuthState Auth { get; set; } = null!;
    [Inject] MatrixState Matrix { get; set; } = null!;
    [Inject] IDialogService DialogService { get; set; } = null!;
    [Inject] IStringLocalizer Localizer { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentMenu>(0);
        // The button and the list sit inside a RenderFragment lambda, so FluentMenu builds them
        // only when it renders its child content.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(menu =>
        {
            menu.OpenComponent<FluentMenuButton>(2);
            menu.AddComponentParameter(3, "Appearance", (ButtonAppearance?)ButtonAppearance.Transparent);
            menu.AddComponentParameter(4, "Color", "var(--color-accent)");
            menu.AddComponentParameter(5, "IconStart", (Icon)new Icons.Regular.Size20.Send());
            // The click that opens the menu renders this again, so it lists the business scopes
            // as they are now.
            menu.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { }));
            menu.AddAttribute(6, "ChildContent", (RenderFragment)(button => button.AddMarkupContent(7, "内容发布")));
            menu.CloseComponent();

            menu.AddMarkupContent(8, "\r\n    ");

            menu.OpenComponent<FluentMenuList>(9);
            menu.AddComponentParameter(10, "Style", "width:300px");
            // The list body is a method group turned into a RenderFragment, so
            // State.BusinessScopes is enumerated again on every render of the list.
            menu.AddAttribute(11, "ChildContent", (RenderFragment)RenderMenuList);
            menu.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Opens the publish dialog of the business with fresh parameters.
    /// </summary>
    private Task Publish(BusinessScope business) => DialogService.ShowDialogAsync<BusinessPublishDialog>(options =>
    {
        options.Modal = true;
        options.Width = "950px";
        // The options are keyed by the dialog's Content property name, so renaming that property
        // keeps the key in step.
        options.Parameters.Add(nameof(BusinessPublishDialog.Content), new BusinessPublishDialogOptions
        {
            Business = business,
            PublishParameters = null,
            IsEditMode = false,
        });
    });

    /// <summary>
    /// The list holds a heading, then the scope items in enumeration order, then a divider and a
    /// footer block. An empty BusinessScopes collection leaves only the heading, divider and
    /// footer.
    /// </summary>
    private void RenderMenuList(RenderTreeBuilder list)
    {
        list.AddMarkupContent(12,
            "<div class=\"flex flex-col gap-1 pt-3 pb-2 pl-3 pr-6 text-sm \"><div class=\"text-text font-semibold\">按业务发布</div>\r\n            <div class=\"text-muted text-[13px]\">通过业务库中的话术和素材进行发布</div></div>");

        // A C# foreach variable is fresh on each iteration, so each click lambda publishes the
        // scope its own item shows.
        foreach (var biz in State.BusinessScopes)
        {
            // Every item reuses sequence numbers 13 to 21 and no key is set, so the renderer
            // matches items to earlier ones by their position.
            list.OpenComponent<FluentMenuItem>(13);
            list.AddComponentParameter(14, "OnClick",
                EventCallback.Factory.Create<MenuItemEventArgs>(this, () => Publish(biz)));
            list.AddAttribute(15, "ChildContent", (RenderFragment)(item =>
            {
                item.AddContent(16, biz.Name);
                item.AddMarkupContent(17, "\r\n                ");
                item.OpenElement(18, "div");
                // The slot attribute puts this badge in the menu item's end slot, after the scope
                // name.
                item.AddAttribute(19, "slot", "end");
                item.AddAttribute(20, "class", "border-1 border-slate-300 bg-slate-200 rounded-full px-2 py-[1px] text-xs mr-2");
                // The badge text is whatever BusinessType's ToString returns.
                item.AddContent(21, biz.BusinessType.ToString());
                item.CloseElement();
            }));
            list.CloseComponent();
        }

        list.OpenComponent<FluentDivider>(22);
        list.AddComponentParameter(23, "Class", "mt-1");
        list.CloseComponent();

        list.AddMarkupContent(24, "\r\n\r\n        ");
        // This block is plain markup with no click handler, so choosing it starts no publish.
        list.AddMarkupContent(25,
            "<div class=\"flex flex-col gap-1 p-3 text-sm h-16\"><div class=\"text-text font-semibold\">自定义发布 (后续推出)</div>\r\n            <div class=\"text-muted text-[13px]\">自定义文本，单独上传素材</div></div>");
    }
}
