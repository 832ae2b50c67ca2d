/*
 * The HTTP verbs a backend request can be sent with.
 */
namespace TaltaTix.Backend
{
    public enum RestMethod
    {
        Get,
        Post,
        Head
    }
}
