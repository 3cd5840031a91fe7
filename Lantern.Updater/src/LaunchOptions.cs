using System;

namespace Lantern.Updater;

public class LaunchOptions
{
	/// <summary>
	/// Gets or sets a value indicating whether the application should be restarted after update.
	/// </summary>
	public bool Restart { get; set; } = true;

	/// <summary>
	/// Gets or sets a value indicating whether the current application should exit after launching.
	/// </summary>
	public bool Exit { get; set; } = true;

	/// <summary>
	/// Gets or sets a value indicating whether to force an update check before launching.
	/// </summary>
	public bool ForceUpdate { get; set; } = true;

	/// <summary>
	/// Gets or sets additional arguments to pass to the new instance of the application.
	/// </summary>
	public string? Arguments { get; set; }

	/// <summary>
	/// Gets or sets a callback to be invoked after the new instance of the application has been launched.
	/// </summary>
	public Action? Launched { get; set; }
}
