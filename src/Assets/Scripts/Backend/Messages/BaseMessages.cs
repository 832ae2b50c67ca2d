/*
 * Abstract base for backend messages: a message type and an Id.
 */
namespace TaltaTix.Backend
{
    public abstract class Message
    {
        public abstract MessageType Type { get; }
        public int Id;
    }
}
