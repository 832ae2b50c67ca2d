/*
 * Scores for the player each time one of their defenses succeeds as a parry; other successful
 * defense categories give nothing. It listens to the player's own defense state from Init until
 * cleanup.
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
	public class SuccessfulParryHandler : BaseScoringHandler
	{
		public SuccessfulParryHandler()
		{
			
		}

		protected override void OnInitialized()
		{
			Player.PlayerBattleState.DefenseState.DefenseSuccess += OnDefenseSuccess;
		}

		protected override void OnCleaningUp()
		{
			Player.PlayerBattleState.DefenseState.DefenseSuccess -= OnDefenseSuccess;
        }

        private void OnDefenseSuccess(CardDefenseCategory defenseCategory)
		{
			if (defenseCategory == CardDefenseCategory.Parry)
			{
				RewardScore();
			}
		}
	} 
}
