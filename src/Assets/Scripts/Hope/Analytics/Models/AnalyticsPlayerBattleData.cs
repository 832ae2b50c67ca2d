using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Controller;
using TrueSync;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Analytics.Models
{
	/// <summary>
    /// Class to receives battle events and store
    /// battle data from a player. Use for analytic module.
    /// </summary>
	public class AnalyticsPlayerBattleData
	{
		PlayerController player;
		
		public AnalyticsPlayerBattleData(PlayerController player)
		{
			this.player = player;
			TotalDamageDealt = FP.Zero;
			TotalDamageAvoided = FP.Zero;
		}

		public FP TotalDamageDealt { get; private set; }
		public FP TotalDamageAvoided { get; private set; }
		public int TotalCardUsed { get; private set; }

		public void OnRoundEnded()
		{
			TotalDamageDealt += player.Other.RoundStatistic.GetTotalDamageTaken(
				DamageBySource.PlayerDamageSources
			);
			TotalDamageAvoided += player.RoundStatistic.DamageAvoided;
			TotalCardUsed += player.RoundStatistic.RecentCards.TotalCardsUsed;
		}
	}
}
