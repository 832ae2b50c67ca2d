/*
 * Collects one player's battle statistics: card use counts, damage taken per source with the
 * largest single value per source, dodged and blocked damage, consecutive hit streaks, and
 * successful parry and dodge counts. Recent card history is kept by a PlayerRecentCards built for
 * the same player. Every counter only grows, except the current streak, which BreakConsecutiveHit
 * sets to zero.
 */
namespace TaltaTix.Hope.MainGameplay
{
	using System.Collections.Generic;
	using TaltaTix.Hope.PlayerManagement;
	using TaltaTix.Hope.UserAuthentication;
	using TaltaTix.Hope.MainGameplay.Controller;
	using TrueSync;

	public class PlayerBattleStatistic
	{
		public readonly PlayerRecentCards RecentCards;
		private readonly PlayerController player;

		public PlayerBattleStatistic(PlayerController player)
		{
			this.player = player;
			
			RecentCards = new PlayerRecentCards(player);
			UsedCards = new Dictionary<string, int>();
			DamageTaken = new DamageBySource();
			HighestDamageTaken = new DamageBySource();
			DamageDodged = FP.Zero;
			DamageBlocked = FP.Zero;
			LongestConsecutiveHitCount = 0;
			CurrentConsecutiveHitCount = 0;
			SuccessParry = 0;
			SuccessDodge = 0;
		}

		PlayerController other { get { return player.Other; } }

		public Dictionary<string, int> UsedCards { get; private set; }
		public DamageBySource DamageTaken { get; private set; }
		public DamageBySource HighestDamageTaken { get; private set; }
		public FP DamageAvoided { get { return DamageDodged + DamageBlocked; } }
		public FP DamageDodged { get; private set; }
		public FP DamageBlocked { get; private set; }
		public int LongestConsecutiveHitCount { get; private set; }
		public int CurrentConsecutiveHitCount { get; private set; }
		public int SuccessParry { get; private set; }
		public int SuccessDodge { get; private set; }

		/// <summary>
		/// Only Dodge and Parry are counted; Block and any other category leave both counters
		/// unchanged.
		/// </summary>
		public void OnDefenseSuccess(CardDefenseCategory defenseCategory)
		{
			if (defenseCategory == CardDefenseCategory.Dodge)
			{
				SuccessDodge++;
			}
			else if(defenseCategory == CardDefenseCategory.Parry)
			{
				SuccessParry++;
			}
		}

		public void OnCardUsed(string cardID)
		{
			int usageCount;
			// TryGetValue leaves usageCount at 0 for an unseen id, so a card's first use stores 1.
			UsedCards.TryGetValue(cardID, out usageCount);
			UsedCards[cardID] = usageCount + 1;
		}

		public void OnDamageDodged()
		{
			FP damage;
			// Adds the value GetFinalDamage returns for the other player's current AttackHitInfo;
			// the out value is discarded.
			DamageDodged += player.BattleController.GetFinalDamage(other.BattleController.AttackHitInfo, out damage);
		}
		
		public void OnDamageBlocked(FP blockedDamage)
		{
			DamageBlocked += blockedDamage;
		}
		
		/// <summary>
		/// Totals accumulate per source, and the maximum changes only on a strictly larger hit. For
		/// example, hits of 10, 25 and 25 give a total of 60 and a highest of 25.
		/// </summary>
		public void OnDamageTaken(BattleTransactionSource source, FP damage)
		{
			DamageTaken.Add(source, damage);
			FP originalDamage = HighestDamageTaken.GetValue(source);
			if (damage > originalDamage)
			{
				HighestDamageTaken.Set(source, damage);
			}
		}
		
		/// <summary>
		/// The longest streak follows the current one as it rises, so breaking a streak never
		/// lowers it.
		/// </summary>
		public void IncreaseConsecutiveHit()
		{
			CurrentConsecutiveHitCount++;
			if (CurrentConsecutiveHitCount > LongestConsecutiveHitCount)
			{
				LongestConsecutiveHitCount = CurrentConsecutiveHitCount;
			}
		}

		public void BreakConsecutiveHit()
		{
			CurrentConsecutiveHitCount = 0;
		}

		public FP GetTotalDamageTaken(params BattleTransactionSource[] sources)
		{
			FP total = FP.Zero;
			foreach(BattleTransactionSource source in sources)
			{
				total += DamageTaken.GetValue(source);
			}
			return total;
		}
		
		/// <summary>
		/// Returns the largest per-source maximum among the given sources, or zero when none are
		/// passed or none were recorded.
		/// </summary>
		public FP GetHighestDamageTaken(params BattleTransactionSource[] sources)
		{
			FP highest = FP.Zero;
			foreach(BattleTransactionSource source in sources)
			{
				FP damage = HighestDamageTaken.GetValue(source);
				if(damage > highest)
				{
					highest = damage;
				}
			}
			return highest;
		}
	}
}
