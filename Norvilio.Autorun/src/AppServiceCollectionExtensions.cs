/*
 * Sets up a Blazor hybrid desktop app on a Lantern app builder. It configures a WebView window run
 * as a service named "app", a tray icon with open, hide and exit items, and the app's DI
 * singletons. The static constructor runs before AppIcon or UseHybridApp is first used, and writes
 * a WebView2 policy value for the current user. UseHybridApp takes the brand name, data folder and
 * debug flag from the HybridConfiguration and returns the same builder so calls can be chained.
 */
using ApexCharts;
using Norvilio.Components;
using Norvilio.Components.Hybrid;
using Lantern;
using Lantern.Blazor;
using Lantern.Notifications;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Norvilio.Autorun
{
    internal static class AppServiceCollectionExtensions
    {
        /// <summary>
        /// Resolved against the app base directory and used as both the tray icon and the window
        /// icon.
        /// </summary>
        public static readonly string AppIcon = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot", "favicon.ico");

        static AppServiceCollectionExtensions()
        {
            try
            {
                // CreateSubKey opens the key or creates it; any exception here is swallowed, so
                // startup continues without the policy value.
                using var edgeKey = Registry.CurrentUser.CreateSubKey(@"Software\Policies\Microsoft\Edge\WebView2");
                edgeKey.SetValue("WebRtcLocalhostIpHandling", "disable_non_proxied_udp");
            }
            catch { }
        }

        public static LanternAppBuilder UseHybridApp(this LanternAppBuilder builder, HybridConfiguration configuration)
        {
            // Stays null unless the brand is an agent, in which case InjectScripts receives null.
            List<string> injects = null;
            if (configuration.Brand.IsAgent)
            {
                // The $$ raw string interpolates only with double braces, so the single braces of
                // the JavaScript stay literal while the brand name is placed inside the quotes.
                var brandScript =
$$"""
document.addEventListener('DOMContentLoaded', function() {
  const brand = document.getElementById('brand');
  if(brand){
    brand.innerText = '{{configuration.Brand.Name}}'
  }
})
""";
                injects = [brandScript];
            }

            // The assets folder under the shared data folder is passed to UseBlazorWebView.
            builder.UseBlazorWebView(new string[] { Path.Combine(configuration.SystemDataFolder, "assets") })
                .ConfigureTrayIcon(trayIcon =>
                {
                    trayIcon.Tooltip = configuration.Brand.Name;
                    trayIcon.Icon = AppIcon;
                    trayIcon.MenuItems = [
                        TrayMenuItem.ShowMainWindow("打开"),
                        TrayMenuItem.HideMainWindow("隐藏"),
                        TrayMenuItem.Shutdown("退出"),
                    ];
                })
                .ConfigueWindow<HybridApp>()
                .UseAsService("app", options =>
                {
                    // 要与 autorun 共用平台账户配置、登录 cookie 等数据，所以用统一的 userdata 文件夹
                    options.UserDataFolder = configuration.SystemDataFolder;
                    options.IsExclusiveUserDataFolderAccess = true;

                    options.IsNavBarEnabled = false;
                    options.IsZoomControlEnabled = false;
                    options.IsBuiltInErrorPageEnabled = false;
                    options.IsStatusBarEnabled = false;
                    options.IsWebSecurityDisabled = true;
                    options.IsGeneralAutofillEnabled = false;
                    options.IsPasswordAutosaveEnabled = false;

                    options.Title = configuration.Brand.Name;
                    options.Icon = AppIcon;
                    options.Width = 1400;
                    options.Height = 800;
                    // Minimums equal the defaults, so the window can never be sized below 1400 by
                    // 800.
                    options.MinWidth = 1400;
                    options.MinHeight = 800;

                    options.CustomTitleBar = true;
                    options.InjectScripts = injects;
                    options.TitleBarColor = System.Drawing.Color.FromArgb(251, 251, 251);

                    // 开启调试模式时开放
                    options.IsDefaultAcceleratorKeysEnabled = configuration.Debug;
                    options.IsDevToolsEnabled = configuration.Debug;
                    options.IsDefaultContextMenusEnabled = configuration.Debug;

                    options.AllowPermissionNotifications = true;
                });

            builder.Services.AddSingleton(new MatrixFramework.Components.MatrixComponentOptions { AllowWeightLevel = true });

            builder.Services.AddSingleton(new HybridAppOptions
            {
                AdditionalAssemblies = [typeof(Components._Imports).Assembly],
            });

            builder.Services.AddHybridServices(configuration);

            builder.Services.AddApexCharts();

            return builder;
        }
    }
}
