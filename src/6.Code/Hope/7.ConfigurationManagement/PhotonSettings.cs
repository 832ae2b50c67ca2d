/*
 * Asset holding Photon connection settings; Apply writes them into
 * PhotonNetwork.PhotonServerSettings, choosing a self-hosted master server when PreferredRegion is
 * none and the cloud with AppID otherwise.
 */
using UnityEngine;

namespace TaltaTix.Hope
{
    [CreateAssetMenu(menuName = "TaltaTix/Hope/PhotonSettings")]
    public class PhotonSettings : ScriptableObject
    {
        private const int defaultTCPPort = 4530;
        private const int defaultUDPPort = 5055;

        public string Address;
        public string Port;
        public bool   TCP;
        public string AppID;
        public CloudRegionCode PreferredRegion;

        public void Apply()
        {
            // Self-hosted mode needs Address and ignores AppID.
            if (PreferredRegion == CloudRegionCode.none)
            {
                Debug.Assert(string.IsNullOrEmpty(Address) == false, "Photon address can't be null!");
                PhotonNetwork.PhotonServerSettings.UseMyServer(Address, GetPort(), "master");
            }
            else
            {
                PhotonNetwork.PhotonServerSettings.UseCloud(AppID, PreferredRegion);
            }
        }

        private int GetPort()
        {
            // An empty Port falls back by protocol: 4530 for TCP, otherwise 5055. A non-empty Port
            // such as "5056" parses to 5056, and a non-numeric one makes Convert.ToInt32 throw.
            return string.IsNullOrEmpty(Port) ? (TCP ? defaultTCPPort : defaultUDPPort) : System.Convert.ToInt32(Port);
        }
    }
}
