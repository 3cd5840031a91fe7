/*
 * Defines an asynchronous way to obtain identifying information about the current device.
 */
namespace Norvilio.Identity.Components;

public interface IDeviceInfoProvider
{
    Task<DeviceInfo> GetDeviceInfoAsync();
}
