using System;

namespace Lantern;

public interface ILanternApp
{
    IServiceProvider Services { get; }

    IBrowserWindow MainWindow { get; }

    /// <summary>
    /// Whether the main window is shown (not hidden to the tray nor minimized); safe to read from any thread.
    /// </summary>
    bool IsActive { get; }

    /// <summary>
    /// Opens the main window and runs the desktop loop until the app shuts down.
    /// </summary>
    void Run();

    void Shutdown();
}
