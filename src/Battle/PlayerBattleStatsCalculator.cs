/*
 * Computes a player's current stats from the base calculated stats. Status-effect additions and
 * perk extras are summed and applied as a proportion of the base, and the result is floored.
 */
namespace TaltaTix.Hope.MainGameplay
{
	using TaltaTix.Hope.PlayerManagement;
	using TaltaTix.Hope.MainGameplay.Perk;
	using TaltaTix.Hope.MainGameplay.Controller;
	using TaltaTix.Hope.MainGameplay.Model;
	using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;

	public class PlayerBattleStatsCalculator
	{
		public readonly PlayerBattleStats BaseStats;
		private readonly PlayerStatusEffectController effectController;
		private readonly PlayerPerkController perkController;
		

		public PlayerBattleStatsCalculator(PlayerBattleStats battleStats, PlayerStatusEffectController effectController, PlayerPerkController perkController)
		{
			this.BaseStats = battleStats;
			this.effectController = effectController;
			this.perkController = perkController;
		}

		public PlayerStats GetCurrentStats()
		{
			PlayerStats basis = BaseStats.CalculatedStats;
			PlayerStats additional = effectController.GetStatsAddition() + GetExtraPerkStats();
			// Additions scale the base instead of being added directly, so zero additions return
			// the floored base unchanged.
			return (basis + basis * additional).Floor();
		}

		private PlayerStats GetExtraPerkStats()
		{
			PlayerStats extraPerkStats = PlayerStats.Zero;
			// Perk extras count only after the perk controller is initialized; until then they are
			// zero.
			if (perkController.IsInitialized)
			{
				extraPerkStats = perkController.EffectValues.ExtraPlayerStats;
			}

			return extraPerkStats;
		}
	}
}
