/*
 * Holds one card definition, built from a flat map of string keys to string values. The
 * constructor keeps that map as RawDataDict and fills the typed properties from it. The same map
 * later feeds the level-scaled parameter objects from GetParamsAtLevel and the token values in
 * GetDescriptionAtLevel. Sprite lookup falls back to a "default" image in the same size folder.
 * The donation reward is picked from the loaded game config by rarity.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Utilities;
using TaltaTix.Localization;
using TaltaTix.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.UserAuthentication
{
	/// <summary>
	/// Reading goes through GameDataCardConverter, which deserializes a Dictionary&lt;string,
	/// string&gt; and passes it to the constructor. Writing emits RawDataDict unchanged, so keys
	/// with no matching property still survive a round trip.
	/// </summary>
	[JsonConverter(typeof(GameDataCardConverter))]
	public class GameDataCard
	{
		private const string spritePath = "AssetBundles/UI/CardImages/";
		private const string largeSpriteSizeSuffix = "_large";

		[JsonProperty("id")]
		public string ID { get; private set; }

		/// <summary>
		/// Always equal to ID, so a card and its battle configuration share one identifier.
		/// </summary>
		public string BattleCardConfigID
		{
			get { return ID; }
		}

		[JsonProperty("localization_name")]
		public string LocalizationName { get; private set; }

		[JsonProperty("localization_desc")]
		public string LocalizationDesc { get; private set; }

		[JsonProperty("cards_type")]
		public CardType CardType { get; private set; }

		[JsonProperty("weapon_class")]
		public WeaponType WeaponType { get; private set; }

		[JsonProperty("rarity")]
		public Rarity Rarity { get; private set; }

		[JsonProperty("card_sprite")]
		public string CardSpriteName { get; private set; }

		[JsonProperty("animation_name")]
		public string AnimationName { get; private set; }

		[JsonProperty("animation_id")]
		public string AnimationId { get; private set; }

		[JsonProperty("loot_box_weight")]
		public int LootBoxWeight { get; private set; }

		[JsonProperty("unlock_rank")]
		public int UnlockRank { get; private set; }

		[JsonProperty("stamina_cost")]
		public int StaminaCost { get; private set; }

		[JsonProperty("price_soft_currency")]
		public int PriceSoftCurrency { get; private set; }

		[JsonProperty("npc_random_amount")]
		public int NPCRandomAmount { get; private set; }

		[JsonProperty("tutorial_card")]
		public int? TutorialCardOrder { get; private set; }

		[JsonProperty("init_card")]
		public string InitWeaponType { get; private set; }

		public string CardName
		{
			get
			{
				// An empty or null LocalizationName makes ID the lookup key. For example, a card
				// with ID "slash" and no name key is looked up as "slash".
				return LocalizationManager.Instance.GetLocalizedString(!string.IsNullOrEmpty(LocalizationName) ? LocalizationName : ID, null, true);
			}
		}

		public string CardDescription
		{
			get
			{
				return LocalizationManager.Instance.GetLocalizedString(!string.IsNullOrEmpty(LocalizationDesc) ? LocalizationDesc : ID, null, true);
			}
		}

		/// <summary>
		/// Kept whole because GameDataCardParams and the description processor read entries by
		/// single-letter keys that no property maps.
		/// </summary>
		public readonly Dictionary<string, string> RawDataDict;

		public GameDataCard(Dictionary<string, string> rawDataDict, JsonSerializer serializer)
		{
			RawDataDict = rawDataDict;

			// The map becomes a JObject so that Populate can set the private-set JsonProperty
			// members from the value under each property's key, using the caller's serializer and
			// its settings.
			JObject json = JObject.FromObject(RawDataDict);
			serializer.Populate(json.CreateReader(), this);
		}

		/// <summary>
		/// Creates a fresh T on each call and lets it read its own keys from RawDataDict for
		/// cardLevel. Nothing is cached, so repeated calls repeat the work.
		/// </summary>
		public T GetParamsAtLevel<T>(int cardLevel) where T : GameDataCardParams, new()
		{
			T result = new T();
			result.SetValues(RawDataDict, cardLevel);
			return result;
		}

		public string GetDescriptionAtLevel(int cardLevel)
		{
			return GameDataCardDescriptionProcessor.GetDescriptionAtLevel(this, cardLevel);
		}

		public Sprite GetItemSprite(CardSpriteSize cardSpriteSize = CardSpriteSize.Regular)
		{
			// The folder is the enum member's name. With CardSpriteName "axe" and Regular, the
			// path is "AssetBundles/UI/CardImages/Regular/axe". Any other size appends "_large" to
			// the file name.
			string fullPath = string.Format("{0}{1}/{2}", spritePath, cardSpriteSize.ToString(), cardSpriteSize == CardSpriteSize.Regular ? CardSpriteName : CardSpriteName + largeSpriteSizeSuffix);

			Sprite sprite = ResourceManager.Instance.LoadAsset<Sprite>(fullPath);
			// A missing sprite falls back to "default" in the same size folder. If that asset is
			// also absent, null is returned.
			if (sprite == null)
			{
				sprite = ResourceManager.Instance.LoadAsset<Sprite>(string.Format("{0}{1}/{2}", spritePath, cardSpriteSize.ToString(), "default"));
			}

			return sprite;
		}

		public int GetDonationRewardAmount()
		{
			// Reads the config through the authentication singleton, so game data must already be
			// loaded when this is called.
			GameConfig gameConfig = GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig;
			if (Rarity == Rarity.Common)
			{
				return gameConfig.CommonCardDonationCurrencyRewardAmount;
			}
			else if (Rarity == Rarity.Uncommon)
			{
				return gameConfig.UncommonCardDonationCurrencyRewardAmount;
			}
			else if (Rarity == Rarity.Rare)
			{
				return gameConfig.RareCardDonationCurrencyRewardAmount;
			}
			else if (Rarity == Rarity.Legendary)
			{
				return gameConfig.LegendaryCardDonationCurrencyRewardAmount;
			}


			// A rarity outside the four handled ones asserts in debug builds and yields 0.
			Debug.Assert(false, "Cannot find donation reward amount");
			return 0;
		}

		public override string ToString()
		{
			// Produces "[ID] name"; the name goes through localization, so the result depends on
			// the current language.
			return string.Format("[{0}] {1}", ID, CardName);
		}
	}
}
