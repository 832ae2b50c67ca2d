/*
 * Response payload carrying updated game products read from JSON; ActionName holds the action
 * string that identifies this event.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;

namespace TaltaTix.Store
{
	public class GameProductServerEvent : ResponseData
	{
		#region properties
		[JsonProperty("updated_data")]
		public Model.GameProduct[] GameProducts { get; private set; }
		#endregion //properties

		#region constants
		public static string ActionName = "LIVEOPS_UPDATED_GAME_PRODUCT";
		#endregion //constants
	}
}
