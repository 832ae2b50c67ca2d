/*
 * A purchasable product read from JSON, with per-platform store IDs, availability periods and
 * criteria. GetStoreProductID chooses and caches the ID for the current purchase platform,
 * SetStoreProduct attaches the store's Product, and GetPeriodDateTime caches the combined
 * availability range from TAStoreService, recomputing it once that range has ended.
 */
using Newtonsoft.Json;
using UnityEngine.Purchasing;
using TaltaTix.Purchase;
using TaltaTix.Utilities;

namespace TaltaTix.Store.Model
{
	public class GameProduct
	{
		public static class ShopLocation
		{
			// Promotions are offered at the SpecialOffers game state, like PromotionShopPanel's.
			public const int HopeShopPromotion = 12;
		}

		#region properties
		[JsonProperty("product_id")]
		public string ProductID { get; private set; }

		[JsonProperty("original_product_id")]
		public string OriginalProductID { get; private set; }

		[JsonProperty("location")]
		public int Location { get; private set; }

		[JsonProperty("is_active")]
		public bool IsActive { get; private set; }

		[JsonProperty("one_time_purchase")]
		public bool OneTimePurchase { get; private set; }

		[JsonProperty("store_product_ids")]
		public StoreProduct[] StoreProductIDs { get; private set; }

		[JsonProperty("payload")]
		public string Payload { get; private set; }

		[JsonProperty("periods")]
		public Period[] Periods { get; private set; }

		[JsonProperty("criterias")]
		public Criterion[] Criteria { get; private set; }

		private string storeProductID;
		private DateTimeRange periodDateTime;

		public Product StoreProduct { get; private set; }
		#endregion //properties

		public string GetStoreProductID()
		{
			// A cached ID is returned as is; with no entries the result is null and nothing is
			// cached.
			if (this.storeProductID != null || this.StoreProductIDs == null || this.StoreProductIDs.Length == 0)
			{
				return this.storeProductID;
			}

			var platformString = PurchasePlatform.GetPlatformString();
			StoreProduct commonStoreProduct = null;
			// The first entry whose platform matches or is empty is taken and ends the loop, so
			// order decides: [ios, empty, android] on android yields the empty entry's ID.
			foreach (var storeProduct in StoreProductIDs)
			{
				if (string.IsNullOrEmpty(storeProduct.Platform))
				{
					commonStoreProduct = storeProduct;
				}

				if (storeProduct.Platform == platformString || string.IsNullOrEmpty(storeProduct.Platform))
				{
					this.storeProductID = storeProduct.StoreProductID;
					break;
				}
			}

			if (this.storeProductID == null && commonStoreProduct != null)
			{
				this.storeProductID = commonStoreProduct.StoreProductID;
			}

			return this.storeProductID;
		}

		public void SetStoreProduct(Product storeProduct)
		{
			this.StoreProduct = storeProduct;
		}

		public DateTimeRange GetPeriodDateTime()
		{
			if (this.periodDateTime == null ||
				this.periodDateTime.EndDateTime < Singleton<TAStoreService>.Instance.GetStoreDateTime())
			{
				this.periodDateTime = TAStoreService.Instance.GetCombinedNearestDateTimeRange(Periods);
			}

			return this.periodDateTime;
		}
	}
}
