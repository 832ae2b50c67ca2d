/*
 * Response model for updated news entries read from updated_data. The static ActionName holds the
 * name of the update it matches.
 */
namespace TaltaTix.Hope.UI.News {
	using Backend;
	using Newtonsoft.Json;
	using UserAuthentication;

	public class NewsDataResponse : ResponseData {
		[JsonProperty("updated_data")]
		public NewsData[] NewsData { get; private set; }

		public static string ActionName = "LIVEOPS_UPDATED_NEWS";
	}
}
