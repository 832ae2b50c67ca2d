/*
 * Kinds of backend message: game, chat and REST requests, responses, server events and debug logs.
 */
namespace TaltaTix.Backend
{
    public enum MessageType
    {
        GameRequest,
        ChatRequest,
        RESTRequest,
        ResponseSuccess,
        ResponseError,
        ResponseInfo,
        ServerEvent,
        DebugLog,
        RESTResponse
    }
}
