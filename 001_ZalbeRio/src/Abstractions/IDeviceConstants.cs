/*
 * Exposes a device identifier as a read-only string.
 */
namespace ZalbeRio.Abstractions
{
    public interface IDeviceConstants
    {
	    string DeviceId { get; }
    }
}
