// Stand-in for Plugin.Connectivity: the network state is the phone's (Handset.IsConnected).
using ZalbeRio.Stubs;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        public bool IsConnected => Handset.IsConnected;
    }
}
