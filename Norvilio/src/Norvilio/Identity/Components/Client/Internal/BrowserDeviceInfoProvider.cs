/*
 * Fetches a device id and name from the browser through JavaScript interop, caching both in static
 * fields that every instance shares.
 */
using Norvilio.Identity.Components;
using Microsoft.JSInterop;

namespace Norvilio.Identity.Components.Client.Internal;

internal class BrowserDeviceInfoProvider : IDeviceInfoProvider
{
  private IJSRuntime br;

  #region state

  private static Guid? _id;
  private static string? _name;

  #endregion

  public BrowserDeviceInfoProvider(IJSRuntime js)
  {
    br = js;
  }

  public async Task<DeviceInfo> GetDeviceInfoAsync()
  {
    if (!_id.HasValue)
    {
      try
      {
        var id = await br.InvokeAsync<string?>("getDeviceId").ConfigureAwait(false);
        // A null id is cached as Guid.Empty, so the script is not asked again.
        _id = id is null ? Guid.Empty : Guid.Parse(id);
      }
      catch
      {
        // If reading or parsing the id throws, a default DeviceInfo is returned and _id stays
        // unset, so a later call retries.
        return new();
      }
    }
    try
    {
      if (_name is null)
      {
        // A failure here is swallowed, leaving _name null for a retry while the id is still
        // returned.
        _name = await br.InvokeAsync<string?>("getDeviceInfo").ConfigureAwait(false);
      }
    }
    catch
    {
    }

    return new DeviceInfo
    {
      Id = _id ?? default,
      Name = _name,
    };
  }


}
