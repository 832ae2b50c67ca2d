/*
 * Scores once for the player when the battle ends and they are the winner. It can be limited to
 * players whose PVP rank falls in a given scene, which is decided once at Init from the player's
 * rating.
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
	public class WinBattleHandler : BaseScoringHandler
	{
		private bool sceneMatched;

		public WinBattleHandler()
		{
			
		}

		protected override void OnInitialized()
		{
			PVPRank rankOfSelfPlayer = Singleton<TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPVPRankByRating(Player.PlayerBattleData.Player.PVPRating);
			// Both sides are lowercased, so the scene match ignores case. An empty Param1 accepts
			// every scene, and a scene that doesn't match leaves the handler unsubscribed.
			string desiredScene = Rule.Param1.ToLowerInvariant();
			string sceneOfPlayer = rankOfSelfPlayer.Scene.ToString().ToLowerInvariant();
			sceneMatched = string.IsNullOrEmpty(desiredScene) || desiredScene == sceneOfPlayer;
			if (sceneMatched)
			{
				MonoSingleton<MainGameplayManager>.Instance.BattleEnded += OnBattleEnding;
			}
		}

		protected override void OnCleaningUp()
		{
			if (sceneMatched)
			{
				MonoSingleton<MainGameplayManager>.Instance.BattleEnded -= OnBattleEnding;
			}
		}

		private void OnBattleEnding(BattleResult battleResult)
		{
			// The winner is read from the battle data manager at the moment BattleEnded fires.
			bool isVictory = Player == MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.GetWinner();
			if (isVictory)
			{
				RewardScore();
			}
		}
	} 
}
