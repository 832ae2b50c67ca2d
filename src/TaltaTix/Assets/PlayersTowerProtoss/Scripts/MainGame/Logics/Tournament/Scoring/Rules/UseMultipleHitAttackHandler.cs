/*
 * Scores for the player when an unblocked hit on the opponent carries more than one hit, listening
 * to the opponent's GotHit between Init and cleanup.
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
	public class UseMultipleHitAttackHandler : BaseScoringHandler
	{
		public UseMultipleHitAttackHandler()
		{
			
		}

		protected override void OnInitialized()
		{
			Player.Other.PlayerBattleState.GotHit += OnOtherGotHit;
		}

		protected override void OnCleaningUp()
		{
			Player.Other.PlayerBattleState.GotHit -= OnOtherGotHit;
		}

		private void OnOtherGotHit(BattleHitInfo hitInfo)
		{
			// Scores once per GotHit event: a hit with HitCount 3 gives one reward, and a HitCount
			// of 1 gives none.
			bool isMultipleHit = hitInfo.HitCount > 1;
			if (isMultipleHit && hitInfo.BlockResult != BattleHitInfo.BlockResultType.Blocked)
			{
				RewardScore();
			}
		}
	} 
}
