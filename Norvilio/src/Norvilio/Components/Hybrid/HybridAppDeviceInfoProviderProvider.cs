/*
 * Builds one device identity when the type is first used and returns the same one on every call. A
 * machine code is read from the Windows registry or /etc/machine-id, falling back to the machine
 * name, and is lowercased. It becomes the Guid, or is hashed into one when it doesn't parse.
 */
using Norvilio.Identity;
using Norvilio.Identity.Components;
using Microsoft.Win32;

using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Norvilio.Components.Hybrid;

class HybridAppDeviceInfoProviderProvider : IDeviceInfoProvider
{
    static readonly string? MachineCode = (OperatingSystem.IsWindows()
        ? Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography")?.GetValue("MachineGuid")?.ToString()
        : File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName)?.ToLower();

    /// <summary>
    /// Must stay below MachineCode, because static initializers run in text order.
    /// </summary>
    static readonly DeviceInfo Device = CreateDeviceInfo();
    private static DeviceInfo CreateDeviceInfo()
    {
        if (!Guid.TryParse(MachineCode, out var guid))
        {
            // MD5 gives exactly the 16 bytes the Guid constructor needs, so any text maps to a
            // stable id.
            guid = new Guid(MD5.HashData(System.Text.Encoding.UTF8.GetBytes(MachineCode ?? Environment.MachineName)));
        }

        return new DeviceInfo
        {
            Id = guid,
            Name = $"{Environment.MachineName} {RuntimeInformation.OSDescription}"
        };
    }

    public Task<DeviceInfo?> GetDeviceInfoAsync()
    {
        return Task.FromResult<DeviceInfo?>(Device);
    }

}
