using System;
using System.Collections.Generic;

namespace Lantern;

public class TrayOptions
{
    public string? Tooltip { get; set; }
    public string? Icon { get; set; }
    public List<TrayMenuItem> MenuItems { get; set; } = [];
}

public class TrayMenuItem(string header, Action<ILanternApp> click)
{
    public string Header { get; } = header;

    public Action<ILanternApp> Click { get; } = click;

    public static TrayMenuItem ShowMainWindow(string header) => new(header, app => app.MainWindow.Show(true));

    public static TrayMenuItem HideMainWindow(string header) => new(header, app => app.MainWindow.Hide());

    public static TrayMenuItem Shutdown(string header) => new(header, app => app.Shutdown());
}
