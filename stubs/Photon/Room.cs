// Stand-in for Photon PUN 1.x Room: the room this client is in, its players and master client.
using System.Collections.Generic;

public class Room
{
    internal readonly Dictionary<int, PhotonPlayer> players = new Dictionary<int, PhotonPlayer>();

    internal Room()
    {
    }

    public int PlayerCount
    {
        get { return players.Count; }
    }

    public int MasterClientId { get; internal set; }
}
