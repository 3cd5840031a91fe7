/*
 * Carries the settings for an update and fills in their defaults in Validate, which changes the
 * object in place, so it must run before the values are read. The server address must be an
 * absolute URI. Missing app name, version and entry path are taken from the entry assembly. The
 * cache folder defaults to an Update folder under local application data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;

namespace Lantern.Updater;

public class UpdateOptions
{
    public string? ServerAddress { get; set; }
    public string? AppName { get; set; }
    public Version? Version { get; set; }
    public string? EntryFilePath { get; set; }
    public string? CacheFolder { get; set; }

    public List<string> Exclusives { get; set; } = new();

    public IWebProxy? Proxy { get; set; }

    internal void Validate()
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(ServerAddress);
        if (!Uri.IsWellFormedUriString(ServerAddress, UriKind.Absolute))
        {
            throw new ArgumentException(nameof(ServerAddress));
        }

        if (!ServerAddress.EndsWith('/'))
        {
            ServerAddress += "/";
        }

        if (AppName == null || Version == null || EntryFilePath == null)
        {
            var entry = Assembly.GetEntryAssembly();
            if (entry != null)
            {
                EntryFilePath ??= entry.Location;
                if (entry.GetName() is { } name)
                {
                    AppName ??= name.Name;
                    Version ??= name.Version!;
                }
            }
        }

        // manifest.json is put first unless it is already present in any casing; in that case it
        // keeps its position.
        if (Exclusives == null)
        {
            Exclusives = ["manifest.json"];
        }
        else if (!Exclusives.Contains("manifest.json", StringComparer.OrdinalIgnoreCase))
        {
            Exclusives.Insert(0, "manifest.json");
        }

        ArgumentException.ThrowIfNullOrWhiteSpace(EntryFilePath);
        ArgumentException.ThrowIfNullOrWhiteSpace(AppName);
        // This applies only when neither the caller nor the entry assembly gave a version.
        Version ??= new Version("0.0.1");
        CacheFolder ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppName, "Update");
    }
}
