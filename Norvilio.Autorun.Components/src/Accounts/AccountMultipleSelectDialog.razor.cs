/*
 * Renders a dialog in which the user picks several accounts through an embedded AccountSelectView
 * and returns the picked list to the code that opened the dialog. The filter options in Content
 * are passed straight to the view. The view reports each selection change through a callback that
 * replaces SelectedItems. The action row has an optional confirmation checkbox and the confirm and
 * cancel buttons. Confirm stays disabled until at least one account is selected and TwoStepConfirm
 * is true.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Norvilio.SocialSdk;

namespace Norvilio.Autorun.Components.Accounts;

public class AccountMultipleSelectDialog : ComponentBase
{
    private List<Norvilio.MatrixFramework.MatrixAccount> SelectedItems = new List<MatrixFramework.MatrixAccount>();
    /// <summary>
    /// Gates the confirm button; it starts false and only OnInitialized or the checkbox changes it.
    /// </summary>
    private bool TwoStepConfirm = false;

    [CascadingParameter] public IDialogInstance DialogInstance { get; set; }
    [Parameter] public AccountSelectDialogOptions Content { get; set; }

    [Inject] private MatrixFramework.MatrixState Autom { get; set; }
    [Inject] private IStringLocalizer Localizer { get; set; }

    protected override void OnInitialized()
    {
        // Content must be set before initialization because it is read here. With no confirmation
        // text there is no checkbox to tick, so the flag is preset to true and the selection count
        // alone decides.
        if (Content.TwoStepConfirmation == null)
        {
            TwoStepConfirm = true;
        }
    }
    /// <summary>
    /// Closes the dialog with the current list as its result; the button that calls this is
    /// disabled while the list is empty.
    /// </summary>
    private Task Confirm()
    {
        return DialogInstance.CloseAsync(SelectedItems);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed constants so Blazor can match frames between renders, so keep
        // each one unique and unchanged when editing.
        builder.OpenComponent<FluentDialogBody>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(body =>
        {
            body.OpenComponent<AccountSelectView>(2);
            body.AddComponentParameter(3, "PlatformId", Content.PlatformId);
            body.AddComponentParameter(4, "LoginStatus", Content.LoginStatus);
            body.AddComponentParameter(5, "WeightLevel", Content.WeightLevel);
            body.AddComponentParameter(6, "SubscribeRequired", Content.SubscribeRequired);
            body.AddComponentParameter(7, "ShowPlatformSelectAsTab", Content.ShowPlatformSelectAsTab);
            body.AddComponentParameter(8, "HideVirturlSocial", Content.HideVirturlSocial);
            body.AddComponentParameter(9, "Tag", Content.Tag);
            body.AddComponentParameter(10, "SearchText", Content.SearchText);
            body.AddComponentParameter(11, "DisableLoginStatusSelect", Content.DisableLoginStatusSelect);
            body.AddComponentParameter(12, "DisablePlatformSelect", Content.DisablePlatformSelect);
            body.AddComponentParameter(13, "SelectedItems", SelectedItems);
            body.AddComponentParameter(14, "SelectedItemsChanged",
                EventCallback.Factory.Create<List<MatrixFramework.MatrixAccount>>(this, value => { SelectedItems = value; }));
            body.CloseComponent();
        }));
        builder.AddAttribute(15, "ActionTemplate", (RenderFragment)RenderActions);
        builder.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder actions)
    {
        actions.OpenElement(16, "div");
        actions.AddAttribute(17, "class", "flex items-center w-full gap-3");

        // The checkbox appears only when a confirmation text is given, which matches the preset in
        // OnInitialized.
        if (Content.TwoStepConfirmation != null)
        {
            actions.OpenComponent<FluentCheckbox>(18);
            actions.AddComponentParameter(19, "Value", TwoStepConfirm);
            actions.AddComponentParameter(20, "ValueChanged",
                EventCallback.Factory.Create<bool>(this, value => { TwoStepConfirm = value; }));
            actions.AddComponentParameter(21, "ValueExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => TwoStepConfirm));
            actions.AddAttribute(22, "ChildContent", (RenderFragment)(label =>
            {
                label.OpenElement(23, "span");
                // A null class makes Blazor leave the attribute out, so only danger operations get
                // the error style.
                label.AddAttribute(24, "class", Content.DangerOperation ? "text-error" : null);
                label.AddContent(25, Content.TwoStepConfirmation);
                label.CloseElement();
            }));
            actions.CloseComponent();
        }

        actions.OpenComponent<FluentSpacer>(26);
        actions.CloseComponent();

        actions.OpenComponent<FluentButton>(27);
        actions.AddComponentParameter(28, "Appearance", ButtonAppearance.Primary);
        actions.AddComponentParameter(29, "Class", "w-20");
        actions.AddComponentParameter(30, "BackgroundColor", Content.DangerOperation ? "var(--error)" : null);
        // Example: with three accounts picked but the checkbox unticked, the button is disabled;
        // with none picked it is disabled whatever the checkbox says.
        actions.AddComponentParameter(31, "Disabled", SelectedItems.Count == 0 || !TwoStepConfirm);
        actions.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
        actions.AddAttribute(33, "ChildContent", (RenderFragment)(text =>
        {
            // Falls back to the localized action.ok text when no label is given.
            text.AddContent(34, Content.ConfirmLabel ?? (string)Localizer["action.ok"]);
        }));
        actions.CloseComponent();

        actions.OpenComponent<FluentButton>(35);
        actions.AddComponentParameter(36, "Appearance", ButtonAppearance.Default);
        actions.AddComponentParameter(37, "Class", "w-20");
        // Cancelling closes the dialog without returning SelectedItems.
        actions.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DialogInstance.CancelAsync()));
        actions.AddAttribute(39, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(40, (string)Localizer["action.cancel"]);
        }));
        actions.CloseComponent();

        actions.CloseElement();
    }
}
