/*
 * Groups the platform-specific services (device constants, orientation and local notifications),
 * reached through ISnapServiceLocator.Native.
 */
namespace ZalbeRio.Abstractions
{
    public interface ISnapNativeServiceLocator
    {
        IDeviceConstants DeviceConstants { get; }

        IDeviceOrientationService DeviceOrientationService { get; }

        ILocalNotificationService LocalNotificationService { get; }
    }
}
