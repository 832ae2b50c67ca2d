/*
 * Fills an event's parameter dictionary with one battle side's fields. Each key is the player or
 * enemy prefix followed by a suffix from HopeAnalyticsParams. The start method adds ID, rating,
 * clan, level, three stats, equipment per slot and cards. The end method adds damage dealt, damage
 * avoided and cards used. Dictionary.Add throws on a repeated key, so each side can be added only
 * once to a given dictionary.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Hope.Analytics.Models;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Analytics.Modules
{
	/// <summary>
	/// Adds one side's fields (player or enemy) to the battle start and battle end events.
	/// </summary>
	public static class AnalyticsBattlePlayerHelper
	{
		public static void AddBattleStartPlayerParams(Dictionary<string, object> parameters, PlayerBattleData battleData)
		{
			// The local side is recognized by comparing against the battle data manager's local
			// battle data; any other data counts as the enemy.
			bool isLocal = battleData == MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.LocalBattleData;
			string prefix = isLocal ? HopeAnalyticsParams.PlayerPrefix : HopeAnalyticsParams.EnemyPrefix;

			parameters.Add(prefix + HopeAnalyticsParams.IDSuffix, battleData.Player.PlayerId);
			parameters.Add(prefix + HopeAnalyticsParams.PVPRatingSuffix, battleData.Player.PVPRating);
			// A player without a clan is logged as an empty string rather than null.
			parameters.Add(prefix + HopeAnalyticsParams.ClanIDSuffix, battleData.Player.ClanID ?? string.Empty);
			parameters.Add(prefix + HopeAnalyticsParams.LevelSuffix, battleData.Stats.Level);
			// The stat values are converted with AsInt, so they are logged as whole numbers.
			parameters.Add(prefix + HopeAnalyticsParams.StatMaxHPSuffix, battleData.Stats.CalculatedStats.MaxHP.AsInt());
			parameters.Add(prefix + HopeAnalyticsParams.StatAttackSuffix, battleData.Stats.CalculatedStats.ATK.AsInt());
			parameters.Add(prefix + HopeAnalyticsParams.StatDefenseSuffix, battleData.Stats.CalculatedStats.DEF.AsInt());

			foreach (EquipmentSlotType slot in Enum.GetValues(typeof(EquipmentSlotType)))
			{
				// A slot with no part name or nothing equipped adds no keys, so the key set can
				// differ between battles.
				string partName = HopeAnalyticsParams.GetEquipPartName(slot);
				PlayerEquipment equipment = battleData.Equipments.GetEquipmentBySlot(slot);
				if (partName != null && equipment != null)
				{
					parameters.Add(prefix + HopeAnalyticsParams.GetEquipIDKey(partName), equipment.GameDataID);
					parameters.Add(prefix + HopeAnalyticsParams.GetEquipLevelKey(partName), equipment.Level);
				}
			}

			// One key per card index; for example, three cards give keys for indexes 0, 1 and 2.
			for (int i = 0; i < battleData.Cards.Length; i++)
			{
				parameters.Add(prefix + HopeAnalyticsParams.GetCardIDKey(i), battleData.Cards[i].GameDataID);
			}
		}

		public static void AddBattleEndPlayerParams(Dictionary<string, object> parameters, PlayerController controller, AnalyticsPlayerBattleData battleData)
		{
			// Here the side is taken from the controller rather than from the battle data.
			string prefix = controller.IsMyController() ? HopeAnalyticsParams.PlayerPrefix : HopeAnalyticsParams.EnemyPrefix;

			parameters.Add(prefix + HopeAnalyticsParams.DamageDealtSuffix, battleData.TotalDamageDealt.AsInt());
			parameters.Add(prefix + HopeAnalyticsParams.DamageAvoidedSuffix, battleData.TotalDamageAvoided.AsInt());
			parameters.Add(prefix + HopeAnalyticsParams.CardsUsedCountSuffix, battleData.TotalCardUsed);
		}
	}
}
