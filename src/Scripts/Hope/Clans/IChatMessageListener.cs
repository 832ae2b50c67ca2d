/*
 * Declares a callback interface whose OnChatMessage method receives a ChatEvent.
 */
namespace TaltaTix.Hope.Clans
{
    public interface IChatMessageListener
    {
        void OnChatMessage(ChatEvent chatMessage);
    }
}
