// Stand-in for Photon PUN 1.x NetworkingPeer (PhotonNetwork.networkingPeer): the connection's region and
// measured round trip time in milliseconds (0 offline).
public class NetworkingPeer
{
    public CloudRegionCode CloudRegion { get; internal set; } = CloudRegionCode.none;

    public int RoundTripTime { get; internal set; }
}
