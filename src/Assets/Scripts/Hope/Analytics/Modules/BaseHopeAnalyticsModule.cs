/*
 * Base class for analytics modules, giving them shared helpers for event parameters. Player reads
 * the signed-in PlayerData from the authentication singleton, and battle counts come from the
 * CurrentPlayer stats. GetEndingBattleRoomID returns the room ID only while the battle controller
 * is in a result state. Subclasses call these helpers when building parameter dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Analytics;
using TaltaTix.GameState;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Analytics.Modules
{
    /// <summary>
    /// Analytics module base. Attach any analytic module class
    /// to handle analytics in-game.
    /// </summary>
    public class BaseHopeAnalyticsModule
    {
        /// <summary>
        /// A room ID is reported only in these two states, so events outside the battle result
        /// screens carry no RoomID.
        /// </summary>
        private readonly StateType[] battleEndStates = new StateType[] {
            StateType.BattleResult, StateType.BattleRoundResult
        };

        protected PlayerData Player
        {
            get { return Singleton<GameAuthentication<PlayerData, GameData>>.Instance.PlayerData; }
        }

        protected string GetEndingBattleRoomID()
        {
            // Returning null lets callers skip the RoomID parameter with a single null-or-empty
            // check.
            if (!IsBattleEnding()) { return null; }
            return MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.RoomID;
        }

        protected int GetTotalBattleCount()
        {
            return CurrentPlayer.Player.Data.PlayerStats.Stats.TotalFights;
        }

        protected int GetTotalPVPBattleCount()
        {
            // PVP battles are all fights minus AI matches: 10 total fights with 4 AI matches gives
            // 6.
            return CurrentPlayer.Player.Data.PlayerStats.Stats.TotalFights
                - CurrentPlayer.Player.Data.PlayerStats.Stats.TotalAIMatches;
        }

        private bool IsBattleEnding()
        {
            // The HasInstance checks short-circuit before any Instance access, so outside the
            // gameplay scene this returns false rather than touching missing singletons.
            return MonoSingleton<MainGameplayManager>.HasInstance
                && MonoSingleton<BattleController>.HasInstance
                && battleEndStates.Contains(MonoSingleton<BattleController>.Instance.CurrentStateType);
        }

        protected Dictionary<string, object> CreatePlayerInfoParams(
            Dictionary<string, object> analyticParams)
        {
            // The passed dictionary is changed in place and returned. Add throws if the caller
            // already set UserLevel or PVPRating.
            analyticParams.Add(HopeAnalyticsParams.UserLevel, Player.User.Level);
            analyticParams.Add(HopeAnalyticsParams.PVPRating, Player.User.PVPRating);
            return analyticParams;
        }
    }
}
