using System.Diagnostics;

namespace Lantern;

public static class Shell
{
    /// <summary>
    /// Opens a web address or a file or folder with the desktop's default program.
    /// </summary>
    public static void Open(string pathOrUrl)
    {
        Process.Start(new ProcessStartInfo(pathOrUrl) { UseShellExecute = true });
    }
}
