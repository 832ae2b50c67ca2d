// Stand-in for Photon PUN 1.x RaiseEventOptions, EventCaching and ReceiverGroup: who gets a raised event
// (by default the others in the room, not this client) and whether the room keeps it for later joiners.
public enum EventCaching
{
    DoNotCache,
    AddToRoomCache
}

public enum ReceiverGroup
{
    Others,
    All,
    MasterClient
}

public class RaiseEventOptions
{
    public EventCaching CachingOption { get; set; }

    public ReceiverGroup Receivers { get; set; }
}
