/*
 * Base for structured request parameters, serialized with opt-in JSON members.
 */
using Newtonsoft.Json;

namespace TaltaTix.Backend
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class RequestParameter
    {
        protected RequestParameter()
        {
        }
    }
}
