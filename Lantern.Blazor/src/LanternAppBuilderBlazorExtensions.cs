/*
 * Registers the Blazor WebView services and a static-asset file provider on a LanternAppBuilder,
 * and registers windows that host a root Blazor component. UseBlazorWebView must run before any
 * such window is created, because the window's manager resolves IFileProvider from the container.
 * The options-callback overloads pass through the name-first overload, and the other two overloads
 * call builder.ConfigueWindow with a BlazorWindowFactory. That factory holds the component type,
 * the CSS selector (defaulting to "app") and the options until the builder asks it for a window.
 * The overloads that take an options callback start from a locked-down default set and let the
 * caller adjust it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.FileProviders;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Lantern.Blazor
{
    public static class LanternAppBuilderBlazorExtensions
    {
        public static LanternAppBuilder UseBlazorWebView(this LanternAppBuilder builder, params string[] assetPaths)
        {
            builder.Services.AddBlazorWebView();

            // A null or empty assetPaths takes the else branch, so assets come only from wwwroot
            // beside the executable.
            if (assetPaths?.Length > 0)
            {
                // The composite searches providers in list order, so a file in the base wwwroot
                // wins over one with the same relative path in an extra asset folder.
                var providers = new List<IFileProvider>();
                
                // File provider from the app's base directory
                providers.Add(new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "wwwroot")));

                // Additional asset locations
                foreach (var assetPath in assetPaths)
                {
                    var fullAssetPath = Path.GetFullPath(assetPath);
                    // PhysicalFileProvider rejects a root that does not exist, so each extra
                    // folder is created first; relative paths resolve against the current working
                    // directory.
                    Directory.CreateDirectory(fullAssetPath); // Ensure the directory exists
                    providers.Add(new PhysicalFileProvider(fullAssetPath));
                }

                // TryAdd keeps any IFileProvider registered earlier, so a second call or a
                // provider supplied by the host is not replaced.
                builder.Services.TryAddSingleton<IFileProvider>(new CompositeFileProvider(providers));
            }
            else
            {
                // The factory form defers building the provider until IFileProvider is first
                // resolved.
                builder.Services
                    .TryAddSingleton<IFileProvider>(_ => new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "wwwroot")));
            }

            return builder;
        }
        public static LanternAppBuilder ConfigueWindow<TComponent>(this LanternAppBuilder builder, string? selector = null, Action<BrowserWindowOptions>? optionsAction = null)
            where TComponent : IComponent
        {
            var options = CreateDefaultBlazorWindowOptions();
            optionsAction?.Invoke(options);

            // Resolves to the name-first overload with an empty name.
            return builder.ConfigueWindow<TComponent>(string.Empty, selector, options);
        }
        public static LanternAppBuilder ConfigueWindow<TComponent>(this LanternAppBuilder builder, string name, string selector, Action<BrowserWindowOptions>? optionsAction = null)
            where TComponent : IComponent
        {
            var options = CreateDefaultBlazorWindowOptions();
            optionsAction?.Invoke(options);

            return builder.ConfigueWindow<TComponent>(name, selector, options);
        }
        public static LanternAppBuilder ConfigueWindow<TComponent>(this LanternAppBuilder builder, string? selector, BrowserWindowOptions? options = null)
            where TComponent : IComponent
        {
            return builder.ConfigueWindow(string.Empty, new BlazorWindowFactory
            {
                ComponentType = typeof(TComponent),
                Selector = selector ?? "app",
                Options = options ?? new()
            });
        }

        public static LanternAppBuilder ConfigueWindow<TComponent>(this LanternAppBuilder builder, string name, string? selector = null, BrowserWindowOptions? options = null)
            where TComponent : IComponent
        {
            return builder.ConfigueWindow(name, new BlazorWindowFactory
            {
                ComponentType = typeof(TComponent),
                Selector = selector ?? "app",
                Options = options ?? new()
            });
        }
        private static BrowserWindowOptions CreateDefaultBlazorWindowOptions()
        {
            // Browser chrome and developer features start off; web messages and script stay on
            // because the Blazor bridge in LanternBlazorWindow exchanges render batches and events
            // through postMessage.
            var options = new BrowserWindowOptions
            {
                IsDefaultAcceleratorKeysEnabled = false,
                IsDefaultContextMenusEnabled = false,
                IsDevToolsEnabled = false,
                IsStatusBarEnabled = false,

                IsGpuDisabled = false,
                IsBuiltInErrorPageEnabled = false,
                IsInPrivateMode = false,
                IsHostObjectsAllowed = false,

                IsNavBarEnabled = false,
                IsZoomControlEnabled = false,

                IsPasswordAutosaveEnabled = false,


                IsWebMessageEnabled = true,
                IsScriptEnabled = true,
                IsResizable = true
            };

            return options;
        }
        /// <summary>
        /// Captures window settings at configuration time; every call to Create builds a new
        /// LanternBlazorWindow that shares the same Options instance.
        /// </summary>
        private class BlazorWindowFactory : IBrowserWindowFactory
        {
            public required BrowserWindowOptions Options;

            public required Type ComponentType;

            public required string Selector;

            public IBrowserWindow Create(IServiceProvider services)
            {
                return new LanternBlazorWindow(Options, services, ComponentType, Selector);
            }
        }
    }
}
