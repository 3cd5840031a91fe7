using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Themes.Fluent;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Threading;

namespace Lantern;

internal sealed class LanternApp(string[] args, ShutdownMode shutdownMode, string? name, IBrowserWindowFactory mainWindowFactory,
    Action<BrowserWindowOptions>? mainWindowOptions, TrayOptions? tray) : ILanternApp
{
    private volatile bool _isActive;
    private IClassicDesktopStyleApplicationLifetime? _desktop;

    public IServiceProvider Services { get; set; } = null!;

    public IBrowserWindow MainWindow { get; private set; } = null!;

    public bool IsActive => _isActive;

    public void Run()
    {
        AppBuilder.Configure(() => new LanternApplication(this))
            .UsePlatformDetect()
            .StartWithClassicDesktopLifetime(args, shutdownMode);

        foreach (var service in Services.GetServices<IHostedService>())
        {
            service.StopAsync(CancellationToken.None).GetAwaiter().GetResult();
        }
    }

    public void Shutdown() => _desktop?.Shutdown();

    private void Start(Application application)
    {
        if (name is not null) application.Name = name;
        _desktop = (IClassicDesktopStyleApplicationLifetime)application.ApplicationLifetime!;

        var window = mainWindowFactory.Create(Services);
        if (window is BrowserWindow browserWindow) mainWindowOptions?.Invoke(browserWindow.Options);
        var mainWindow = (Window)window;
        mainWindow.PropertyChanged += (_, e) =>
        {
            if (e.Property == Visual.IsVisibleProperty || e.Property == Window.WindowStateProperty)
                _isActive = mainWindow.IsVisible && mainWindow.WindowState != WindowState.Minimized;
        };
        MainWindow = window;
        _desktop.MainWindow = mainWindow;

        if (tray is not null)
        {
            var menu = new NativeMenu();
            foreach (var item in tray.MenuItems)
            {
                var menuItem = new NativeMenuItem(item.Header);
                menuItem.Click += (_, _) => item.Click(this);
                menu.Items.Add(menuItem);
            }
            TrayIcon.SetIcons(application, [new TrayIcon
            {
                ToolTipText = tray.Tooltip,
                Icon = tray.Icon is null ? null : new WindowIcon(tray.Icon),
                Menu = menu,
            }]);
        }
    }

    private sealed class LanternApplication(LanternApp app) : Application
    {
        public override void Initialize() => Styles.Add(new FluentTheme());

        public override void OnFrameworkInitializationCompleted()
        {
            app.Start(this);
            base.OnFrameworkInitializationCompleted();
        }
    }
}
