using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Tasks;
using Norvilio.Autorun.Components.Accounts;
using Norvilio.SocialSdk;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Lantern;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size12;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size16;
using static Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;
using Microsoft.Extensions.Localization;

namespace Norvilio.Autorun.Components.Tasks;

public partial class UpdateAvatarDialog
{
	/// <summary>
	/// Cascaded from the hosting dialog; the cancel button closes the dialog through it.
	/// </summary>
	[CascadingParameter]
	public Microsoft.FluentUI.AspNetCore.Components.IDialogInstance DialogInstance { get; set; }

	[Inject]
	private NavigationManager Navigation { get; set; }

	/// <summary>
	/// 已选账号集合。
	/// </summary>
	HashSet<MatrixAccount> SelectedAccounts = new();

	/// <summary>
	/// 是否使用随机头像（true=随机，false=自定义文件）。
	/// </summary>
	bool Random = true;

	/// <summary>
	/// 已选择的自定义头像文件路径集合。
	/// </summary>
	HashSet<string> Files = new();

	/// <summary>
	/// 执行过程中收集的错误信息。
	/// </summary>
	List<string> Errors = new();

	/// <summary>
	/// Confirm stays disabled with no accounts selected. In random mode no files are needed, so
	/// files left over from custom mode neither enable nor block it.
	/// </summary>
	bool Disable =>
		SelectedAccounts.Count == 0 ||
			(Random == false && Files.Count == 0);

	async Task SelectAccount()
	{
		var accounts = await DialogService.SelectAccountsAsync("选择账号", new AccountSelectDialogOptions
		{
			LoginStatus = SocialLoginStatus.LoggedIn,
			DisableLoginStatusSelect = true,
		});
		if (accounts != null)
		{
			SelectedAccounts.UnionWith(accounts);
		}
	}

	/// <summary>
	/// Picks avatar images from disk, starting in the avatar folder.
	/// </summary>
	async Task SelectFile()
	{
		var files = await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(async () =>
		{
			var storage = ((TopLevel)App.MainWindow).StorageProvider;
			return await storage.OpenFilePickerAsync(new FilePickerOpenOptions
			{
				AllowMultiple = true,
				FileTypeFilter = [FilePickerFileTypes.ImageAll],
				SuggestedStartLocation = await storage.TryGetFolderFromPathAsync(Options.AvatarDirectory),
			});
		});
		Files.UnionWith(files.Select(x => x.Path.LocalPath));
	}

	/// <summary>
	/// Starts one avatar change per account (as one batch) and closes the dialog.
	/// </summary>
	Task Publish()
	{
		HashSet<string> tags = [];
		if (RandomMan) tags.Add("man");
		if (RandomWoman) tags.Add("woman");
		if (RandomTeenage) tags.Add("teenage");
		if (RandomChild) tags.Add("child");
		if (OnlyAsia) tags.Add("asian");
		var task = new UpdateAvatarParameters
		{
			Accounts = SelectedAccounts,
			Files = Random ? null : Files.ToList(),
			RandomAvatar = Random,
			Tags = tags,
		}.CreateTask();
		if (task != null)
		{
			Matrix.TaskState.Execute(task);
		}

		return DialogInstance.CloseAsync();
	}

	void ClearAccount()
	{
		SelectedAccounts.Clear();
	}

	void RemoveAccount(MatrixAccount account)
	{
		SelectedAccounts.Remove(account);
	}

	void ClearFile()
	{
		Files.Clear();
	}

	void RemoveFile(string file)
	{
		Files.Remove(file);
	}

	[Inject]
	MatrixState Matrix { get; set; }

	[Inject]
	MatrixOptions Options { get; set; }

	[Inject]
	AuthState Auth { get; set; }

	[Inject]
	ILanternApp App { get; set; }

	[Inject]
	IDialogService DialogService { get; set; }

	[Inject]
	IStringLocalizer Localizer { get; set; }

	/// <summary>
	/// 是否随机生成男性头像（开启可用时生效）。
	/// </summary>
	bool RandomMan = true;

	/// <summary>
	/// 是否随机生成女性头像（开启可用时生效）。
	/// </summary>
	bool RandomWoman = true;

	/// <summary>
	/// 是否随机生成青少年头像（开启可用时生效）。
	/// </summary>
	bool RandomTeenage = true;

	/// <summary>
	/// 是否包含儿童脸部形象（开启可用时生效）。
	/// </summary>
	bool RandomChild = false;

	/// <summary>
	/// Limits random faces to Asian ones. It can only be changed while Random is true, and keeps
	/// its value when switching to custom files.
	/// </summary>
	bool OnlyAsia = false;
}
