/*
 * Builds and runs the autorun desktop app: it reads the "autorun" configuration and creates a
 * hybrid Lantern/Avalonia app with Windows toast notifications. It then registers the service
 * clients, event-log logging, the Matrix framework with its databases, and recognition and social
 * automation services. Most clients use ServerAddress, while object storage and Omni use
 * OmniAddress. Every registration must happen before Build, whose built services then set up
 * static localization and run the app.
 */
using Avalonia.Controls;
using Norvilio.AI.Client;
using Norvilio.AssetServices.Client;
using Norvilio.Autorun.Components;
using Norvilio.Components;
using Norvilio.EventBus;
using Norvilio.Identity;
using Norvilio.MatrixFramework;
using Norvilio.MatrixFramework.Components;
using Norvilio.MatrixFramework.Posting;
using Norvilio.Notifications;
using Norvilio.ObjectStorage;
using Norvilio.ObjectStorage.Components;
using Norvilio.Omni;
using Norvilio.OneSite;
using Norvilio.Recognition;
using Norvilio.SocialSdk.Automation;
using Norvilio.SocialSdk.Unofficial;
using Lantern;
using Lantern.Notifications;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.EventLog;
using Microsoft.Extensions.Hosting;
using Welrevel.Extensions.Exceptions;
using Welrevel.Extensions.Localization;
using System;
using System.IO;

namespace Norvilio.Autorun;

internal class Program
{
	/// <summary>
	/// The main entry point for the application.
	/// </summary>
	[STAThread]
	public static void Main(string[] args)
	{
		// The option lambdas below capture this configuration, and some read UserDataFolder later
		// through delegates rather than at registration.
		var configuration = HybridConfiguration.GetConfiguration("autorun", args);

		var app = AppServiceCollectionExtensions
			.UseHybridApp(LanternAppBuilder.CreateDefault(args), configuration)
			.UseWinToast();


		app.Services.AddApiErrorHandler();

		app.Services.AddOneSiteClient(options =>
		{
			options.BaseAddress = configuration.ServerAddress;
		});

		app.Services.AddAIClient(options =>
		{
			options.BaseAddress = configuration.ServerAddress;
		});

		app.Services.AddNotificationClient(options =>
		{
			options.BaseAddress = configuration.ServerAddress;
		});

		app.Services.AddEventBusClient(options =>
		{
			options.BaseAddress = configuration.ServerAddress;
		});

		app.Services.AddAssetsClient(options =>
		{
			options.BaseAddress = configuration.ServerAddress;
		});

		app.Services.AddObjectStorageClient(options =>
		{
			options.BaseAddress = configuration.OmniAddress;
		});

		app.Services.AddObjectStorageComponent();
		// A process-wide static set directly, not through dependency injection, so it applies to
		// every caller.
		ThumbnaiUrlHelper.BaseAddress = configuration.CdnAddress;

		app.Services.AddOmniClient(options =>
		{
			options.BaseAddress = configuration.OmniAddress;
		});

		app.Services.AddSocialDataClient(configuration.ServerAddress);

		app.Services.AddIdentityClient(auth =>
		{
			auth.BaseAddress = configuration.ServerAddress;
			auth.AppId = 1;
		}, (state) =>
		{
			// A null Credentials becomes a fresh empty instance, so the identity state never holds
			// null.
			state.Credentials = configuration.Credentials ?? new();
			state.Brand = configuration.Brand;
		});

		app.Services.AddLogging(logging =>
		{
			// The filter applies to the whole logging builder, so Information entries are dropped
			// and Warning or Error entries are kept.
			logging.AddEventLog().AddFilter(x => x >= Microsoft.Extensions.Logging.LogLevel.Warning);
		});

		app.Services.AddMatrix(options =>
		{
			options.DebugMode = configuration.Debug;
			options.WindowIcon = AppServiceCollectionExtensions.AppIcon;
			options.UserDataDirectory = configuration.UserDataFolder;
			options.ScreenshotDirectory = Path.Combine(configuration.SystemDataFolder, "assets", "screenshots");
			options.AvatarDirectory = Path.Combine(configuration.SystemDataFolder, "assets", "avatars");

			options.XrayConfigurePath = Path.Combine(configuration.SystemDataFolder, "xray-config.json");
			// xray.exe is expected beside the application binaries, while its config lives in the
			// system data folder.
			options.XrayExecutionPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xray.exe");
		});
		app.Services.AddMatrixFlow();
		app.Services.AddMatrixPosting();

		// The user data folder is passed as a delegate, so its value is read when the context
		// needs it.
		app.Services.AddMatrixFlowDbContext(configuration.SystemDataFolder, () => configuration.UserDataFolder);
		app.Services.AddMatrixDbContext(configuration.SystemDataFolder, "autorun");
		app.Services.AddMatrixPostingDbContext(configuration.SystemDataFolder);

		app.Services.AddFaceRecognitionClient(options =>
		{
			options.BaseAddress = configuration.FaceRecognitionAddress;
		});

		app.Services.AddSocailAutomationServices();

		app.Services.AddSocialUnofficialClient(() => configuration.UserDataFolder);

		// Registered as IHostedService so the host starts AppInitializer.
		app.Services.AddSingleton<IHostedService, AppInitializer>();

		// Closing the main window shuts the whole application down.
		var avaloniaApp = app.Build(ShutdownMode.OnMainWindowClose);
		// Must follow Build because it uses the built service provider.
		avaloniaApp.Services.UseStaticStringLocalizer();
		avaloniaApp.Run();
	}
}
