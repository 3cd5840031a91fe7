/*
 * Declares one internal constant string naming the updater launcher resource.
 */
namespace Lantern.Updater;

internal static class AssemblyHelper
{
    internal const string UpdaterResourceName = "Lantern.Updater.Launcher.exe";
}
