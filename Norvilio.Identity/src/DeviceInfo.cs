/*
 * Immutable pair of a device id and name, settable only at initialization.
 */
namespace Norvilio.Identity;

public class DeviceInfo
{
    public Guid Id { get; init; }
    public string Name { get; init; }
}
