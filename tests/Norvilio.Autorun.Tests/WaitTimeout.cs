using System.Runtime.CompilerServices;
using Bunit;

namespace Norvilio.Autorun.Tests;

internal static class WaitTimeout
{
    /// <summary>bUnit waits 1 s by default; a loaded CI machine needs longer for the stand-in server's answers.</summary>
    [ModuleInitializer]
    internal static void Set() => BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(15);
}
