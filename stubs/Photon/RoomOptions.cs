// Stand-in for Photon PUN 1.x RoomOptions and TypedLobby: how a room is created and in which lobby.
public class RoomOptions
{
    public bool IsVisible { get; set; } = true;

    public byte MaxPlayers { get; set; }

    public int PlayerTtl { get; set; }

    public int EmptyRoomTtl { get; set; }
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}
