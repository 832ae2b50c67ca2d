/*
 * String enum of how the device reaches the network, read from Unity's reachability report for
 * analytics.
 */
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Analytics.AnalyticsEnum
{
    // How the device reaches the internet, as analytics reports it.
    public class NetworkType : TAStringEnum<NetworkType>
    {
        public static readonly NetworkType None = new NetworkType("NONE");
        public static readonly NetworkType Mobile = new NetworkType("MOBILE");
        public static readonly NetworkType Wifi = new NetworkType("WIFI");

        private NetworkType(string value) : base(value)
        {
        }

        public static NetworkType GetNetworkType()
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return Mobile;
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return Wifi;
                // Not reachable, and any value not listed, is reported as None.
                default:
                    return None;
            }
        }
    }
}
