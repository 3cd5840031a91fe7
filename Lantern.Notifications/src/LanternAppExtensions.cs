/*
 * Registers the Windows toast manager as the app's single IAppToastManager service and returns the
 * builder so further setup calls can chain.
 */
using Lantern.Notifications;

using Microsoft.Extensions.DependencyInjection;

namespace Lantern.Notifications;

public static class LanternAppExtensions
{
    public static LanternAppBuilder UseWinToast(this LanternAppBuilder app)
    {
        app.Services.AddSingleton<IAppToastManager, LanternAppToastManager>();

        return app;
    }
}
