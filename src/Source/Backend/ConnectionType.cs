/*
 * Names a backend connection, as passed to RegisterServerEventListener.
 */
namespace TaltaTix.Backend
{
    public enum ConnectionType
    {
        GameServer,
        ChatServer,
        REST
    }
}
