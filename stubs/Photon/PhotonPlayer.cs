// Stand-in for Photon PUN 1.x PhotonPlayer: a player in the room, known by its actor number.
public class PhotonPlayer
{
    internal PhotonPlayer(int id)
    {
        ID = id;
    }

    public int ID { get; internal set; }
}
