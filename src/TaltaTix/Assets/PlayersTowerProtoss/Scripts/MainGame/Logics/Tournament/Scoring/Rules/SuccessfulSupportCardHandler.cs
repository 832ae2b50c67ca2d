/*
 * Scores when the player's support card succeeds, listening to the player's own support state
 * between Init and cleanup.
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
	public class SuccessfulSupportCardHandler : BaseScoringHandler
	{
		public SuccessfulSupportCardHandler()
		{
			
		}

		protected override void OnInitialized()
		{
			Player.PlayerBattleState.SupportState.SupportSuccess += OnSupportSuccess;
		}

		protected override void OnCleaningUp()
		{
			Player.PlayerBattleState.SupportState.SupportSuccess -= OnSupportSuccess;
		}

		private void OnSupportSuccess(PlayerBattleCard card)
		{
			// Only cards whose actions config disallows cancelling give a score; cancelable
			// support cards are ignored.
			if (!card.ActionsConfig.CancelAllowed)
			{
				RewardScore();
			}
		}
	} 
}
