// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes: what would be sent is written to Handset.Log.
using System;
using System.Collections.Generic;
using System.Linq;
using ZalbeRio.Stubs;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// The secret is ignored, whereas the real AppCenter.Start configures the SDK with it and
        /// starts each listed service.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Handset.Log("[appcenter] start " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var details = properties == null || properties.Count == 0
                ? string.Empty
                : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            Handset.Log("[appcenter] event " + name + details);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            Handset.Log("[appcenter] error " + exception.GetType().Name + ": " + exception.Message);
        }
    }
}
