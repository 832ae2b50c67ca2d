/*
 * String-backed enum of in-game destinations. Each value carries the identifier string it is
 * created with, such as shop_special for ShopOffer.
 */
namespace TaltaTix.Hope.News {
	using TaltaTix.Utilities;

	public class GameLocation : TAStringEnum<GameLocation> {
		public static readonly GameLocation None = new GameLocation("none");
		public static readonly GameLocation ShopOffer = new GameLocation("shop_special");
		public static readonly GameLocation ShopCurrency = new GameLocation("shop_currency");
		public static readonly GameLocation TournamentOverview = new GameLocation("tournament");
		public static readonly GameLocation Inbox = new GameLocation("inbox");

		/// <summary>
		/// Protected, so new locations can only come from these static fields or from subclasses.
		/// </summary>
		protected GameLocation(string locationID) : base(locationID) { }
	}
}
