/*
 * Scores for the player whenever the opponent's animation raises a knockdown start while a round
 * is active. It listens to the opponent's animation controller between Init and cleanup.
 */
using System;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using Object = UnityEngine.Object;

namespace TaltaTix.Hope.MainGameplay.Tournament.ScoringHandlers
{
	public class UseKnockdownHandler : BaseScoringHandler
	{
		public UseKnockdownHandler()
		{
			
		}

		protected override void OnInitialized()
		{
			Player.Other.AnimationController.AnimationEventTriggered += OnOtherAnimationEvent;
		}

		protected override void OnCleaningUp()
		{
			Player.Other.AnimationController.AnimationEventTriggered -= OnOtherAnimationEvent;
		}

		private void OnOtherAnimationEvent(AnimationEvent animationEvent, object payload)
		{
			// The round check stops knockdown animations played while no round is active from
			// scoring.
			if (animationEvent.EventType == AnimationEventType.KnockdownStart
			    && MonoSingleton<MainGameplayManager>.Instance.IsRoundActive)
			{
				RewardScore();
			}
		}
	} 
}
