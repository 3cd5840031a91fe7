/*
 * A dialog for editing many accounts at once: the user picks accounts in an account selection view
 * that starts with the filters from the dialog options, then chooses a weight level and tags to
 * apply. The render tree is built by hand, with the body and the action bar passed as fragments to
 * FluentDialogBody. Child callbacks write the user's choices into fields, and those fields decide
 * whether the confirm button is enabled. Confirm passes the selected accounts and a mutation to
 * State.UpdateAsync, then closes the dialog, while cancel closes it without saving.
 */
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Components;
using Norvilio.MatrixFramework.Components.Tags;
using Norvilio.SocialSdk;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Norvilio.Autorun.Components.Accounts;

public partial class AccountBatchEditDialog : ComponentBase
{
    /// <summary>
    /// Cascaded by the dialog host, and the only way this component closes itself, through
    /// CloseAsync after saving or CancelAsync from the cancel button.
    /// </summary>
    [CascadingParameter] public IDialogInstance DialogInstance { get; set; } = null!;

    /// <summary>
    /// Supplies the starting filters for AccountSelectView, the optional confirm label and the
    /// DangerOperation flag that recolours the confirm button.
    /// </summary>
    [Parameter] public AccountSelectDialogOptions Content { get; set; } = null!;

    [Inject] private MatrixState State { get; set; } = null!;
    [Inject] private IStringLocalizer Localizer { get; set; } = null!;

    /// <summary>
    /// Replaced wholesale by the selection view's callback rather than changed in place; while it
    /// is empty the confirm button stays disabled.
    /// </summary>
    private List<MatrixAccount> SelectedItems = new();
    private List<MatrixTag> Tags = new();
    /// <summary>
    /// Null means the weight level of the accounts is left as it is.
    /// </summary>
    private MatrixAccountWeightLevel? WeightLevel;

    /// <summary>
    /// True while UpdateAsync runs, and bound to the confirm button's Loading state.
    /// </summary>
    private bool Saving;

    /// <summary>
    /// Sets the chosen weight level and tags on every selected account; what was not chosen stays.
    /// </summary>
    private async Task Confirm()
    {
        Saving = true;
        await State.UpdateAsync(SelectedItems, account =>
        {
            if (WeightLevel.HasValue)
                account.WeightLevel = WeightLevel.Value;
            // An empty tag choice leaves tags untouched, so this dialog cannot clear tags; a
            // non-empty choice replaces the whole list rather than merging, e.g. an account tagged
            // A and B with C chosen ends with TagIds [C].
            if (Tags.Count > 0)
                account.TagIds = Tags.Select(x => x.Id).ToList();
        });
        Saving = false;
        await DialogInstance.CloseAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are literal constants that stay unique across both fragments, because
        // Blazor's diffing matches elements by them from one render to the next.
        builder.OpenComponent<FluentDialogBody>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderBody);
        builder.AddAttribute(32, "ActionTemplate", (RenderFragment)RenderActions);
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex flex-col gap-5");

        builder.OpenComponent<AccountSelectView>(4);
        builder.AddComponentParameter(5, "PlatformId", (SocialPlatformId?)Content.PlatformId);
        builder.AddComponentParameter(6, "LoginStatus", (SocialLoginStatus?)Content.LoginStatus);
        builder.AddComponentParameter(7, "WeightLevel", (MatrixAccountWeightLevel?)Content.WeightLevel);
        builder.AddComponentParameter(8, "SubscribeRequired", Content.SubscribeRequired);
        builder.AddComponentParameter(9, "ShowPlatformSelectAsTab", Content.ShowPlatformSelectAsTab);
        builder.AddComponentParameter(10, "Tag", Content.Tag);
        builder.AddComponentParameter(11, "SearchText", Content.SearchText);
        builder.AddComponentParameter(12, "DisableLoginStatusSelect", Content.DisableLoginStatusSelect);
        builder.AddComponentParameter(13, "DisablePlatformSelect", Content.DisablePlatformSelect);
        builder.AddComponentParameter(14, "SelectedItems", SelectedItems);
        // Creating the callback with this as receiver re-renders the dialog after the assignment,
        // so the confirm button's Disabled state follows the new selection.
        builder.AddComponentParameter(15, "SelectedItemsChanged",
            EventCallback.Factory.Create<List<MatrixAccount>>(this, items => SelectedItems = items));
        builder.CloseComponent();

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "flex items-center gap-3");

        builder.OpenComponent<WeightLevelFilterButton>(19);
        builder.AddComponentParameter(20, "Class", "shrink-0");
        builder.AddComponentParameter(21, "Placeholder", "权重级别");
        builder.AddComponentParameter(22, "DisableAll", true);
        builder.AddComponentParameter(23, "SelectedItem", WeightLevel);
        builder.AddComponentParameter(24, "SelectedItemChanged",
            EventCallback.Factory.Create<MatrixAccountWeightLevel?>(this, level => WeightLevel = level));
        builder.CloseComponent();

        builder.OpenComponent<TagAutocomplete>(26);
        builder.AddComponentParameter(27, "Appearance", (ListAppearance?)ListAppearance.FilledLighter);
        builder.AddComponentParameter(28, "Placeholder", "批量设置账号标签");
        builder.AddComponentParameter(29, "TagType", MatrixTagType.Account);
        builder.AddComponentParameter(30, "SelectedItems", Tags);
        builder.AddComponentParameter(31, "SelectedItemsChanged",
            EventCallback.Factory.Create<List<MatrixTag>>(this, tags => Tags = tags));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentButton>(33);
        builder.AddComponentParameter(34, "Appearance", (ButtonAppearance?)ButtonAppearance.Primary);
        builder.AddComponentParameter(35, "Class", "w-20");
        builder.AddComponentParameter(36, "Loading", Saving);
        // A null value leaves the button's normal background in place.
        builder.AddComponentParameter(37, "BackgroundColor", Content.DangerOperation ? "var(--error)" : null);
        // Saving needs at least one account and at least one change; with three accounts but no
        // weight level and no tags the button is disabled, and choosing one tag enables it.
        builder.AddComponentParameter(38, "Disabled", SelectedItems.Count == 0 || (!WeightLevel.HasValue && Tags.Count == 0));
        builder.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
        builder.AddAttribute(40, "ChildContent", (RenderFragment)(content =>
            content.AddContent(41, Content.ConfirmLabel ?? Localizer["action.ok"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<FluentButton>(43);
        builder.AddComponentParameter(44, "Appearance", (ButtonAppearance?)ButtonAppearance.Default);
        builder.AddComponentParameter(45, "Class", "w-20");
        builder.AddComponentParameter(46, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => DialogInstance.CancelAsync()));
        builder.AddAttribute(47, "ChildContent", (RenderFragment)(content =>
            content.AddContent(48, Localizer["action.cancel"].Value)));
        builder.CloseComponent();
    }
}
