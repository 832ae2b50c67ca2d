/*
 * Holds the server's seen flag for one news type; SetIsSeen changes the flag only on this local
 * object.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.UserAuthentication
{
    public class ActiveNewsSeenStatus
    {
        [JsonProperty("news_type")]
        public Hope.News.NewsType NewsType { get; private set; }

        [JsonProperty("is_seen")]
        public bool IsSeen { get; private set; }

        public void SetIsSeen(bool status)
        {
            IsSeen = status;
        }
    }
}
