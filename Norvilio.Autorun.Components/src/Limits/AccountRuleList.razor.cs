/*
 * Shows and edits the account rules for one platform and one account-use scenario. The user either
 * allows every account except a deny list or allows only the accounts on an allow list.
 * OnInitialized loads the platform's RiskLimitSettings from MatrixPoolState and derives
 * UseAllAccount and Rule from the stored flag. The switch handler changes both fields and saves
 * the flag. Add, Clear and Remove edit the account set stored under the current Type and Rule
 * pair. Accounts queries the settings on every read, so the list reflects each edit and switches
 * to the other rule's set when the mode flips.
 */
namespace Norvilio.Autorun.Components.Limits;

using System;
using System.Collections.Generic;
using System.Reflection.Metadata;
using System.Threading.Tasks;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.Components;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Pool;
using Norvilio.SocialSdk;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.FluentUI.AspNetCore.Components;
using Icons = Microsoft.FluentUI.AspNetCore.Components.Icons;
using Welrevel.Extensions.Primitives;
using Welrevel.Utils;

public partial class AccountRuleList : ComponentBase
{
	[Parameter] public SocialPlatformId PlatformId { get; set; }
	/// <summary>
	/// Touch selects the touch settings in OnInitialized and UseAllAccountChange, and any other
	/// value selects the collect settings; Title tests for Collect instead, so every value other
	/// than Collect gets the touch title.
	/// </summary>
	[Parameter] public MatrixAccountUseScenario Type { get; set; }

	/// <summary>
	/// Assigned in OnInitialized, which runs before the first BuildRenderTree, so Accounts is never
	/// read while this is still null.
	/// </summary>
	RiskLimitSettings UsageOptions = null!;
	/// <summary>
	/// Not cached: each read calls GetRuleAccounts again, and BuildRenderTree reads it several
	/// times per render.
	/// </summary>
	HashSet<MatrixAccount> Accounts => UsageOptions.GetRuleAccounts(Type, Rule);
	/// <summary>
	/// Read from the stored setting in OnInitialized, with Rule to match.
	/// </summary>
	bool UseAllAccount = false;
	/// <summary>
	/// Deny when UseAllAccount is true and Allow otherwise; it picks which of the two stored
	/// account sets is shown and edited.
	/// </summary>
	RuleType Rule;
	string Title => Type == MatrixAccountUseScenario.Collect ? $"采集账号" : $"触达账号";
	/// <summary>
	/// The heading names an exclusion list in all-accounts mode and an allow list otherwise.
	/// </summary>
	string ListTitle => UseAllAccount ? "排除以下账号" : "允许以下账号";

	protected override void OnInitialized()
	{
		UsageOptions = State.GetRiskLimitSettings(PlatformId);
		UseAllAccount = Type == MatrixAccountUseScenario.Touch ? UsageOptions.Common.UseAllAccountsForTouch : UsageOptions.Common.UseAllAccountsForCollect;
		// Example: Type Touch with UseAllAccountsForTouch true gives UseAllAccount true and Rule
		// Deny, so the list shows the accounts excluded from touch.
		Rule = UseAllAccount ? RuleType.Deny : RuleType.Allow;
	}

	private Task UseAllAccountChange(bool useAllAccount)
	{
		// Both fields change before the save task starts, so the re-render after the callback
		// already shows the other rule's set and heading.
		UseAllAccount = useAllAccount;
		Rule = UseAllAccount ? RuleType.Deny : RuleType.Allow;

		if (Type == MatrixAccountUseScenario.Touch)
		{
			return UsageOptions.SetAllAccountsForTouch(useAllAccount);
		}
		else
		{
			return UsageOptions.SetAllAccountsForCollect(useAllAccount);
		}
	}

	/// <summary>
	/// Picks accounts of this platform and adds them to the list shown.
	/// </summary>
	private async Task Add()
	{
		// The dialog is locked to this component's platform, so every returned account belongs to
		// PlatformId.
		var accounts = await DialogService.SelectAccountsAsync(Title, new AccountSelectDialogOptions
		{
			PlatformId = PlatformId,
			DisablePlatformSelect = true,
		});
		// A null or empty selection matches neither case of the pattern, so a cancelled dialog
		// saves nothing.
		if (accounts is { Count: > 0 })
		{
			await UsageOptions.AddRuleAccountsAsync(Type, Rule, accounts);
		}
	}

	/// <summary>
	/// Clears only the set for the current rule; the set kept for the other rule is left as it is.
	/// </summary>
	private Task Clear() => UsageOptions.ClearRuleAccountsAsync(Type, Rule);

	private Task Remove(MatrixAccount account) => UsageOptions.RemoveRuleAccountAsync(Type, Rule, account);

	[Inject]
	private MatrixPoolState State { get; set; } = null!;
	[Inject]
	private IDialogService DialogService { get; set; } = null!;
	[Inject]
	private IStringLocalizer Localizer { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "panel");
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "divide-y-1 divide-gray-200");

		// Header row with the switch that allows or blocks every account
		builder.OpenElement(4, "div");
		builder.AddAttribute(5, "class", "property");
		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "pl-6 pr-7 flex items-center gap-3");
		builder.OpenElement(8, "div");
		builder.AddAttribute(9, "class", "title");
		builder.AddContent(10, Title);
		builder.CloseElement();
		builder.OpenComponent<FluentSpacer>(12);
		builder.CloseComponent();
		builder.OpenElement(14, "div");
		builder.AddAttribute(15, "class", "text-muted");
		// The label beside the switch states the current mode, not the mode the switch would
		// change to.
		builder.AddContent(16, UseAllAccount ? "允许所有账号" : "禁止所有账号");
		builder.CloseElement();
		builder.OpenComponent<FluentSwitch>(18);
		builder.AddComponentParameter(19, "Value", UseAllAccount);
		// Created with this as the receiver, so the component re-renders once the returned save
		// task completes.
		builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<bool>(this, UseAllAccountChange));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		// Account list with clear and add actions
		builder.OpenElement(22, "div");
		builder.AddAttribute(23, "class", "property");
		builder.OpenElement(24, "div");
		builder.AddAttribute(25, "class", "pl-6 pr-7 flex items-center justify-between");
		builder.OpenElement(26, "div");
		builder.OpenElement(27, "div");
		builder.AddAttribute(28, "class", "text-sm");
		// Red marks the list as exclusions and green marks it as the allowed accounts.
		builder.AddAttribute(29, "style", UseAllAccount ? "color:var(--color-error)" : "color:var(--color-success)");
		builder.AddContent(30, ListTitle);
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(32, "div");
		builder.AddAttribute(33, "class", "flex gap-3");
		// The clear button is rendered only when the current rule's set has accounts.
		if (Accounts.Count > 0)
		{
			builder.OpenComponent<FluentButton>(34);
			builder.AddComponentParameter(35, "Appearance", (ButtonAppearance?)ButtonAppearance.Default);
			builder.AddComponentParameter(36, "IconStart", new Icons.Regular.Size20.Dismiss());
			builder.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Clear));
			builder.AddAttribute(38, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(39, "清除")));
			builder.CloseComponent();
		}
		builder.OpenComponent<FluentButton>(40);
		builder.AddComponentParameter(41, "Appearance", (ButtonAppearance?)ButtonAppearance.Default);
		builder.AddComponentParameter(42, "IconStart", new Icons.Regular.Size20.Add());
		builder.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Add));
		// The add label comes from the localizer key "action.add".
		builder.AddAttribute(44, "ChildContent", (RenderFragment)(content => content.AddContent(45, Localizer["action.add"].Value)));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		// Without accounts, no chip container is rendered at all.
		if (Accounts.Count > 0)
		{
			builder.OpenElement(46, "div");
			builder.AddAttribute(47, "class", "mt-3 flex gap-3 flex-wrap px-6");
			foreach (var account in Accounts)
			{
				// A null URL falls back to DefaultAvatar; a URL that fails to load is swapped for
				// ./avatar.svg, and onerror is cleared so a failing fallback cannot trigger the
				// handler again.
				var avatarUrl = account.GetAvatarUrl();

				builder.OpenElement(48, "div");
				builder.AddAttribute(49, "class", "flex items-center w-fit min-w-0 rounded-full py-1 px-2 bg-neutral-300 gap-2");
				if (avatarUrl != null)
				{
					builder.OpenElement(50, "img");
					builder.AddAttribute(51, "class", "w-5 h-5 bg-gray-200 rounded-full");
					builder.AddAttribute(52, "src", avatarUrl);
					builder.AddAttribute(53, "onerror", "this.src='./avatar.svg'; this.onerror=null;");
					builder.CloseElement();
				}
				else
				{
					builder.OpenComponent<DefaultAvatar>(54);
					builder.AddComponentParameter(55, "Class", "w-5 h-5");
					builder.CloseComponent();
				}
				builder.OpenElement(56, "div");
				builder.AddAttribute(57, "class", "text-sm text-nowrap text-text");
				builder.AddContent(58, account.ToDisplayName());
				builder.CloseElement();

				builder.OpenComponent<FluentIcon<Icons.Regular.Size12.Dismiss>>(60);
				builder.AddComponentParameter(61, "Value", new Icons.Regular.Size12.Dismiss());
				builder.AddComponentParameter(62, "Class", "cursor-pointer mx-1");
				// Each foreach iteration has its own account variable, so every chip's dismiss
				// icon removes its own account from the current rule's set.
				builder.AddComponentParameter(63, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(account)));
				builder.CloseComponent();

				builder.CloseElement();
			}
			builder.CloseElement();
		}

		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
	}
}
