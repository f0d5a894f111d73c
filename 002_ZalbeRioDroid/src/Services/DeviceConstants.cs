using ZalbeRio.Abstractions;

namespace ZalbeRio.Droid.Services
{
    public class DeviceConstants : IDeviceConstants
    {
        /// <summary>
        /// The push registration in SnapFirebaseMessagingService sends this same value as its
        /// DeviceId.
        /// </summary>
        public string DeviceId
        {
            get
            {
                //This one seems appropriate with no read permission required.
                //it is technically not guranteed to be unique but will likely change due only to a factory reset.
                //We try to be a good steward of the device and of the device identifiers so only using this very un-sensitive one.
                //Android 8 and later give apps "unknown" for the serial number, so ANDROID_ID is used.
                return Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
            }
        }
    }
}
