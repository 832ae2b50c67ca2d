// Stand-in for Photon PUN 1.x ServerSettings (PhotonNetwork.PhotonServerSettings): where ConnectUsingSettings
// connects, a self-hosted server (UseMyServer) or the Photon Cloud (UseCloud).
using ExitGames.Client.Photon;

public class ServerSettings
{
    /// <summary>
    /// PUN 1.x also has OfflineMode and BestRegion hosting options; this stub has only these three.
    /// </summary>
    internal enum HostingOption
    {
        NotSet,
        PhotonCloud,
        SelfHosted
    }

    public ConnectionProtocol Protocol = ConnectionProtocol.Udp;
    public string AppID = string.Empty;
    internal HostingOption HostType = HostingOption.NotSet;
    internal string ServerAddress = string.Empty;
    internal int ServerPort;
    internal CloudRegionCode PreferredRegion = CloudRegionCode.none;

    public void UseCloud(string cloudAppid, CloudRegionCode code)
    {
        HostType = HostingOption.PhotonCloud;
        AppID = cloudAppid;
        PreferredRegion = code;
    }

    public void UseMyServer(string serverAddress, int serverPort, string application)
    {
        HostType = HostingOption.SelfHosted;
        AppID = application ?? "master";
        ServerAddress = serverAddress;
        ServerPort = serverPort;
    }
}
