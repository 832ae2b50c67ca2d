// Stand-in for Photon's ExitGames.Client.Photon.ConnectionProtocol: the transport named in the server settings.
// The headless stand-in always talks TCP to its relay.
namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol
    {
        Udp,
        Tcp
    }
}
