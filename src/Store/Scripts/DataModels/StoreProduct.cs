/*
 * Pairs one store product ID with the platform string it applies to, both read from JSON.
 */
using Newtonsoft.Json;

namespace TaltaTix.Store.Model
{
	public class StoreProduct
	{
		#region properties
		[JsonProperty("store_product_id")]
		public string StoreProductID { get; private set; }

		[JsonProperty("platform")]
		public string Platform { get; private set; }
		#endregion //properties
	}
}
