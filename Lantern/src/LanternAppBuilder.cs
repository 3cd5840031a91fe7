using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Lantern;

public class LanternAppBuilder
{
    private readonly string[] _args;
    private readonly Dictionary<string, IBrowserWindowFactory> _windows = [];
    private TrayOptions? _tray;
    private string? _serviceName;
    private Action<BrowserWindowOptions>? _serviceWindowOptions;

    private LanternAppBuilder(string[] args) => _args = args;

    public static LanternAppBuilder CreateDefault(string[] args) => new(args);

    public IServiceCollection Services { get; } = new ServiceCollection();

    public LanternAppBuilder ConfigureTrayIcon(Action<TrayOptions> configure)
    {
        _tray ??= new();
        configure(_tray);
        return this;
    }

    /// <summary>
    /// Sets the factory of the window named <paramref name="name"/>; the empty name is the main window.
    /// </summary>
    public LanternAppBuilder ConfigueWindow(string name, IBrowserWindowFactory factory)
    {
        _windows[name] = factory;
        return this;
    }

    /// <summary>
    /// Runs the app as the desktop service <paramref name="name"/>; <paramref name="windowOptions"/> configure its main window.
    /// </summary>
    public LanternAppBuilder UseAsService(string name, Action<BrowserWindowOptions> windowOptions)
    {
        _serviceName = name;
        _serviceWindowOptions += windowOptions;
        return this;
    }

    /// <summary>
    /// Builds the services and starts the registered <see cref="IHostedService"/>s (no generic host runs them).
    /// </summary>
    public ILanternApp Build(ShutdownMode shutdownMode)
    {
        var app = new LanternApp(_args, shutdownMode, _serviceName, _windows[string.Empty], _serviceWindowOptions, _tray);
        Services.AddSingleton<ILanternApp>(app);
        app.Services = Services.BuildServiceProvider();

        foreach (var service in app.Services.GetServices<IHostedService>())
        {
            service.StartAsync(CancellationToken.None).GetAwaiter().GetResult();
        }
        return app;
    }
}
