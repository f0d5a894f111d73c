/*
 * Reports the screen as landscape or portrait from the default display's rotation, read again on
 * every get.
 */
using Android.App;
using Android.Runtime;
using ZalbeRio.Abstractions;

namespace ZalbeRio.Droid.Services
{
    public class DeviceOrientation : IDeviceOrientationService
    {
        public DeviceOrientations Orientation
        {
            get
            {
                Android.Views.IWindowManager windowManager = Application.Context.GetSystemService(Application.WindowService).JavaCast<Android.Views.IWindowManager>();

                var rotation = windowManager.DefaultDisplay.Rotation;
                // Only a 90 or 270 degree rotation counts as landscape; both 0 and 180 degrees
                // give Portrait.
                if (rotation == Android.Views.SurfaceOrientation.Rotation90 || rotation == Android.Views.SurfaceOrientation.Rotation270)
                    return DeviceOrientations.Landscape;
                else
                    return DeviceOrientations.Portrait;
            }
        }
    }
}
