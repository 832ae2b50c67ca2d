/*
 * Defines the kinds of fixed loot box reward and a record holding one reward's ID, kind and
 * amount. The card or equipment definition behind the ID is fetched on first request from the game
 * data held by the authentication singleton. It is then cached in a field, so later calls skip the
 * lookup.
 */
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Utilities;
using TaltaTix.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.UserAuthentication
{
	public class LootBoxFixedRewardType : TAStringEnum<LootBoxFixedRewardType> 
	{
		LootBoxFixedRewardType(string value) : base(value) { }

		public static readonly LootBoxFixedRewardType None = new LootBoxFixedRewardType("0");
		public static readonly LootBoxFixedRewardType Card = new LootBoxFixedRewardType("card");
		public static readonly LootBoxFixedRewardType Equipment = new LootBoxFixedRewardType("equipment");
		public static readonly LootBoxFixedRewardType SoftCurrency = new LootBoxFixedRewardType("soft_currency");
		public static readonly LootBoxFixedRewardType HardCurrency = new LootBoxFixedRewardType("hard_currency");
	}

	public class LootBoxFixedRewardData
	{
		public LootBoxFixedRewardData(string id, LootBoxFixedRewardType type, long amount)
		{
			Id = id;
			Type = type;
			Amount = amount;
		}

		public string Id { get; private set; }
		public LootBoxFixedRewardType Type { get; private set; }
		public long Amount { get; private set; }

		/// <summary>
		/// These caches are filled by the getters; only the one matching Type is expected to be
		/// used.
		/// </summary>
		GameDataCard cardData;
		GameDataEquipment equipmentData;

		public GameDataCard GetCardData()
		{
			// Asking for card data on a non-card reward is flagged by the assertion, but the
			// lookup below still runs with the ID.
			Debug.Assert(Type == LootBoxFixedRewardType.Card, "FixedReward Type not match.");

			// A lookup that yields null is not cached, so the next call searches again.
			if (cardData == null)
			{
				cardData = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataCardById(Id);
			}

			Debug.Assert(cardData != null, "Card data cannot be null.");

			return cardData;
		}

		public GameDataEquipment GetEquipmentData()
		{
			Debug.Assert(Type == LootBoxFixedRewardType.Equipment, "FixedReward Type not match.");

			if (equipmentData == null)
			{
				equipmentData = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataEquipmentById(Id);
			}

			Debug.Assert(equipmentData != null, "Equipment data cannot be null.");

			return equipmentData;
		}
	}
}
