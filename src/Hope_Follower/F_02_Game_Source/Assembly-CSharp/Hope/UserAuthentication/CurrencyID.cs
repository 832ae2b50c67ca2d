using TaltaTix.Utilities;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.UserAuthentication
{
    /// <summary> Gets all the available currency. </summary>
    /// <remarks> The value will base off item ID set in the game data! </remarks>
    public class CurrencyID : TAStringEnum<CurrencyID>
    {
        public static readonly CurrencyID SoftCurrency = new CurrencyID("sc-01"); // Gold/Crystal/etc...
        public static readonly CurrencyID HardCurrency = new CurrencyID("hc-01"); // Diamond/etc...

        private CurrencyID(string value) : base(value)
        {
        }
        /// <summary>
        /// Looks up the currency entry in the game data on every call. GameAuthentication.Instance
        /// and its GameData must already be loaded.
        /// </summary>
        public string GetName() => GameAuthentication.Instance.GameData.GetGameDataCurrencyByID(this).LocalizationName.Get();
        public string GetSmallName() => GameAuthentication.Instance.GameData.GetGameDataCurrencyByID(this).LocalizationNameSmall.Get();
    }
}
