/*
 * Registers one UpdateManager singleton, built once from options either passed in or filled by a
 * callback on a fresh UpdateOptions.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Lantern.Updater;

public static class AutoUpdatesServiceCollectionExtensions
{
	public static IServiceCollection AddAutoUpdateManager(this IServiceCollection services, Action<UpdateOptions> optionsAction)
	{
		ArgumentNullException.ThrowIfNull(optionsAction);

		UpdateOptions options = new UpdateOptions();
		// The callback runs immediately, at registration, not when the service is resolved.
		optionsAction(options);
		return services.AddAutoUpdateManager(options);
	}

	public static IServiceCollection AddAutoUpdateManager(this IServiceCollection services, UpdateOptions options)
	{
		ArgumentNullException.ThrowIfNull(options);

		return services.AddSingleton(new UpdateManager(options));
	}
}
