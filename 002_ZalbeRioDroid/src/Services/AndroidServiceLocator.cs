/*
 * Gives shared code the Android device id, orientation and local notification services, each
 * created once in the constructor and kept for the locator's lifetime.
 */
using ZalbeRio.Abstractions;

namespace ZalbeRio.Droid.Services
{
    public class AndroidServiceLocator: ISnapNativeServiceLocator
    {
        public IDeviceConstants DeviceConstants { get; }

        public IDeviceOrientationService DeviceOrientationService { get; }

        public ILocalNotificationService LocalNotificationService { get; }

        public AndroidServiceLocator()
        {
            DeviceConstants = new DeviceConstants();
            DeviceOrientationService = new DeviceOrientation();
            LocalNotificationService = new LocalNotificationService();
        }
    }
}
