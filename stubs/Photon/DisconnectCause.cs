// Stand-in for Photon PUN 1.x DisconnectCause: why a connection failed or was lost.
public enum DisconnectCause
{
    ExceptionOnConnect,
    Exception,
    DisconnectByServer,
    TimeoutDisconnect,
    InvalidRegion
}
