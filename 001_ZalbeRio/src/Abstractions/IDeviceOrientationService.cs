/*
 * Exposes a read-only DeviceOrientations value for the device.
 */
namespace ZalbeRio.Abstractions
{
    public interface IDeviceOrientationService
    {
        DeviceOrientations Orientation { get; }
    }
}
