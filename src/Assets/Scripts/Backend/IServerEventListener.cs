namespace TaltaTix.Backend
{
    /// <summary>
    /// Receives the server events it registered for with <see cref="BackendService.RegisterServerEventListener"/>.
    /// </summary>
    public interface IServerEventListener
    {
        void OnServerEvent(ServerEvent serverEvent);
    }
}
