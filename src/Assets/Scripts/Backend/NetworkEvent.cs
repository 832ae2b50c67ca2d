namespace TaltaTix.Backend
{
    /// <summary>
    /// What a connection reports to its service, and a service to <see cref="BackendService"/>.
    /// </summary>
    public enum NetworkEvent
    {
        OnConnected,
        OnConnectionFailed,
        OnServerDisconnected,
        OnClientDisconnected,
        OnStreamError,
        OnMessageSent,
        OnMessageReceived,
        OnMessageDelayed,
        OnServerEvent,
        OnFatalError
    }
}
