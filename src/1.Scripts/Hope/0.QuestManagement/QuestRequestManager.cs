/*
 * Sends quest actions (claim, reroll, fast-forward, mark as seen) to the backend and applies their
 * results locally. Each public method builds a Params struct from the current player's ID and the
 * quest, wraps it in a request object whose callback runs when the backend answers, and passes
 * that object to BackendService. On success, the first three methods replace the quest in
 * QuestManager, update the player profile from the returned user and log analytics; on failure
 * they report false with empty values and change nothing locally.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.QuestManagement.Requests;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using Debug = UnityEngine.Debug;
using TaltaTix.Hope.Analytics;

namespace TaltaTix.Hope.QuestManagement
{
    /// <summary>
    /// Holds no state of its own, so the player ID is read from CurrentPlayer each time a request
    /// is built.
    /// </summary>
    public class QuestRequestManager
    {
        public void Claim(PlayerQuest playerQuest, Action<bool, long, PlayerQuest, PlayerLootBox> claimResult)
        {
            Debug.Assert(playerQuest != null, "PlayerQuest cannot be null or empty when trying to claim quest");

            var parameters = new ClaimQuest.Params
            {
                PlayerID = CurrentPlayer.Data.User.PlayerId,
                QuestDBId = playerQuest.QuestDbID
            };

            // Captured before sending because the callback overwrites the profile with the
            // server's user, and the pre-claim values are needed for the XP difference and for
            // analytics.
            long initialXP = CurrentPlayer.Data.User.XP;
            int initialLevel = CurrentPlayer.Data.User.Level;
            var request = new ClaimQuest(parameters, response =>
            {
                if (!response.IsSuccess)
                {
                    // The failure path passes 0 XP and a null quest and loot box, so callers must
                    // check the bool before using the other arguments.
                    claimResult?.Invoke(response.IsSuccess, 0, null, null);
                    return;
                }

                var success = response as ResponseSuccess;
                var data = success?.ModelData as ClaimQuestResponse;

                // Earned XP is the server's new total minus the pre-claim total; for example, 1450
                // - 1200 gives 250.
                long earnedXP = data.User.XP - initialXP;
                // The quest swap and profile update happen before claimResult fires, so a caller
                // that reads QuestManager or CurrentPlayer in the callback sees the post-claim
                // state.
                MonoSingleton<QuestManager>.Instance.UpdatePlayerQuests(playerQuest, data.NewQuest);
                CurrentPlayer.UpdatePlayerProfile(data.User);

                // Called on every successful claim with the tag "QuestClaimXP", whether or not the
                // level actually changed.
                MonoSingleton<HopeAnalytics>.Instance.LogLevelUp("QuestClaimXP");
                MonoSingleton<HopeAnalytics>.Instance.Quest.LogQuestClaimed(playerQuest, initialLevel, earnedXP, data.LootBoxReward);
                claimResult?.Invoke(response.IsSuccess, earnedXP, data.NewQuest, data.LootBoxReward);
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }
        public void Reroll(PlayerQuest playerQuest, Action<bool, PlayerQuest> rerollResult)
        {
            Debug.Assert(playerQuest != null, "PlayerQuest cannot be null or empty when trying to reroll quest");

            RerollQuest.Params parameters = new RerollQuest.Params
            {
                PlayerID = CurrentPlayer.Data.User.PlayerId,
                QuestDBId = playerQuest.QuestDbID
            };

            RerollQuest request = new RerollQuest(parameters, response => 
            {
                if (!response.IsSuccess)
                {
                    rerollResult.InvokeIfNotNull(response.IsSuccess, null);
                    return;
                }

                var success = response as ResponseSuccess;
                var data = success?.ModelData as RerollQuestResponse;

                MonoSingleton<QuestManager>.Instance.UpdatePlayerQuests(playerQuest, data.NewQuest);
                CurrentPlayer.UpdatePlayerProfile(data.User);

                // Unlike Claim, this notifies the caller before the analytics are logged.
                rerollResult.InvokeIfNotNull(response.IsSuccess, data.NewQuest);

                MonoSingleton<HopeAnalytics>.Instance.Quest.LogQuestReroll(data.NewQuest, playerQuest);
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }
        public void FastForwardQuest(PlayerQuest playerQuest, Action<bool> fastForwardQuestCallback)
        {
            Debug.Assert(playerQuest != null, "PlayerQuest cannot be null or empty");

            FastForwardQuest.Params parameters = new FastForwardQuest.Params()
            {
                PlayerID  = CurrentPlayer.Data.User.PlayerId,
                QuestDBId = playerQuest.QuestDbID
            };

            FastForwardQuest request = new FastForwardQuest(parameters, response =>
            {
                if (response.IsSuccess)
                {
                    // This reply carries an array of new quests, which goes to the same
                    // UpdatePlayerQuests call that the single-quest methods use.
                    var data = (response as ResponseSuccess)?.ModelData as FastForwardQuestResponse;
                    MonoSingleton<QuestManager>.Instance.UpdatePlayerQuests(playerQuest, data.NewQuest);
                    CurrentPlayer.UpdatePlayerProfile(data.User);

                    MonoSingleton<HopeAnalytics>.Instance.Quest.LogQuestFastForward(playerQuest);
                }

                // Runs on both success and failure and carries only the success flag.
                fastForwardQuestCallback?.Invoke(response.IsSuccess);
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }
        public void MarkAllQuestAsSeen(IEnumerable<string> questIDs, Action<bool> markAllQuestAsSeenCallback)
        {
            // Takes the player ID from CurrentPlayer.Profile, while the other methods use
            // Data.User.
            var parameters = new MarkAllQuestAsSeen.Params()
            {
                PlayerID  = CurrentPlayer.Profile.PlayerId,
                QuestIDs = questIDs
            };

            var request = new MarkAllQuestAsSeen(parameters, response =>
            {
                // Only the success flag is forwarded and nothing local is updated, because this
                // request declares no response model.
                markAllQuestAsSeenCallback?.Invoke(response.IsSuccess);
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }
    }
}
