/*
 * Reports achievement completion and claim events to the analytics manager. Each method runs
 * inside SafeInvoke.Invoke and builds a parameter dictionary from the achievement, the current
 * game state, the battle count and currency values.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Hope.AchievementsManagement.Requests;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Analytics;
using TaltaTix.GameState;
using TaltaTix.Utilities;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Analytics.Modules
{
	public class HopeAnalyticsAchievement : BaseHopeAnalyticsModule
	{
		public HopeAnalyticsAchievement() : base()
		{

		}

		public void LogAchievementCompleted(PlayerAchievement achievement)
		{
			SafeInvoke.Invoke(() => {
				GameDataAchievement gameData = achievement.GetAchievementGameData();
				Dictionary<string, object> analyticParams = 
					new Dictionary<string, object>() {
						{HopeAnalyticsParams.AchievementID, achievement.AchievementId},
						{HopeAnalyticsParams.AchievementType, gameData.AchievementType.ToString().ToUpperInvariant()},
						{HopeAnalyticsParams.ScreenLocation, Singleton<GameStateManager>.Instance.CurrentState.StateName},
						{HopeAnalyticsParams.TotalBattle, GetTotalBattleCount()}
					};
				string roomID = GetEndingBattleRoomID();
				// RoomID is added only when the achievement completes while a battle result state
				// is active, because GetEndingBattleRoomID returns null otherwise.
				if(!string.IsNullOrEmpty(roomID)) { analyticParams.Add(HopeAnalyticsParams.RoomID, roomID); }
				Singleton<AnalyticsManager>.Instance.LogEvent("achievementCompleted", analyticParams);
			});
		}

		public void LogAchievementClaimed(PlayerAchievement achievement, ClaimAchievementResult result)
		{
			SafeInvoke.Invoke(() => {
				// The profile is read as the pre-claim balance and result.User as the post-claim
				// one. This relies on the profile not yet holding the claim result; for example,
				// 500 before and 650 in the result reports 150.
				long softCurrencyBefore = CurrentPlayer.Profile.SoftCurrency;
				long hardCurrencyBefore = CurrentPlayer.Profile.HardCurrency;
				long softCurrencyAfter = result.User.SoftCurrency;
				long hardCurrencyAfter = result.User.HardCurrency;
				Dictionary<string, object> analyticParams = 
					new Dictionary<string, object>() {
						{HopeAnalyticsParams.AchievementID, achievement.AchievementId},
						{HopeAnalyticsParams.TotalBattle, GetTotalBattleCount()},
						{HopeAnalyticsParams.SoftCurrencyChange, softCurrencyAfter - softCurrencyBefore},
						{HopeAnalyticsParams.HardCurrencyChange, hardCurrencyAfter - hardCurrencyBefore}
					};
				// The event is sent only after both currency changes are computed inside the same
				// invoked block.
				Singleton<AnalyticsManager>.Instance.LogEvent("achievementClaimed", analyticParams);
			});
		}
	}
}
