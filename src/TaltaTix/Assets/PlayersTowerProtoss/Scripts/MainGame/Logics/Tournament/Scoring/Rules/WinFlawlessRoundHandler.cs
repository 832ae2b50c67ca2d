/*
 * At the end of each round, scores for the player if their battle controller reports they were not
 * hit. It listens to the manager's RoundEnded from Init to cleanup.
 */
using System;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TaltaTix.Hope.MainGameplay.Tournament.ScoringHandlers
{
	public class WinFlawlessRoundHandler : BaseScoringHandler
	{
		public WinFlawlessRoundHandler()
		{
			
		}

		protected override void OnInitialized()
		{
			MonoSingleton<MainGameplayManager>.Instance.RoundEnded += OnRoundEnded;
		}

		protected override void OnCleaningUp()
		{
			MonoSingleton<MainGameplayManager>.Instance.RoundEnded -= OnRoundEnded;
		}

		private void OnRoundEnded(BattleRoundResult result)
		{
			// Only WasHit is checked; the round result argument is not read.
			if (!Player.BattleController.WasHit)
			{
				RewardScore();
			}
		}
	} 
}
