/*
 * Holds one news entry read from JSON. It has its type, header, content, banner and link, the game
 * location where it shows, an active window given by start and end dates, and flags for being
 * active and shown as a popup.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Hope.News;

namespace TaltaTix.Hope.UserAuthentication
{
    public class NewsData
    {
        [JsonProperty("news_id")]
        public string NewsID { get; private set; }
        [JsonProperty("news_type")]
        public NewsType NewsType { get; private set; }
        [JsonProperty("header")]
        public string Header { get; private set; }
        [JsonProperty("content")]
        public string Content { get; private set; }
        [JsonProperty("banner_image")]
        public string BannerImageURL { get; private set; }
        [JsonProperty("link_text")]
        public string LinkText { get; private set; }
        [JsonProperty("link_url")]
        public string LinkURL { get; private set; }
        [JsonProperty("location")]
        public GameLocation Location { get; private set; }
        /// <summary>
        /// StartDate and EndDate are parsed by Newtonsoft's DateTime handling, so the JSON must
        /// carry a format it accepts.
        /// </summary>
        [JsonProperty("start_date")]
        public DateTime StartDate { get; private set; }
        [JsonProperty("end_date")]
        public DateTime EndDate { get; private set; }
        [JsonProperty("is_active")]
        public bool IsActive { get; private set; }
        [JsonProperty("is_popup")]
        public bool IsPopup { get; private set; }
    }
}
