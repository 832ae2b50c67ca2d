// Keeps the player's achievements: one visible per slot, progress from the game server's events, claims.
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Backend;
using TaltaTix.Hope.AchievementsManagement.Requests;
using TaltaTix.Hope.AchievementsManagement.ServerEventResponseData;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.AchievementsManagement
{
    /// <summary>
    /// Init has to run before ClaimAchievement is called or progression events arrive, because
    /// playerData is set only there and both of them read it.
    /// </summary>
    public class AchievementsManager : MonoSingleton<AchievementsManager>, IServerEventListener
    {
        /// <summary>
        /// Raised after each recompute of VisibleAchievements: once in Init and after every
        /// AchievementsChanged of the player data.
        /// </summary>
        public event Action VisibleAchievementsUpdated;

        /// <summary>
        /// Null until Init has run.
        /// </summary>
        public List<PlayerAchievement> VisibleAchievements { get; private set; }
        public int HighestSlotNo { get; private set; }

        private PlayerData playerData;

        public void Init()
        {
            var authentication = Singleton<GameAuthentication<PlayerData, GameData>>.Instance;
            playerData = authentication.PlayerData;
            // Max throws on an empty sequence, so no achievement definitions gives 0 instead.
            HighestSlotNo = authentication.GameData.Achievements.Length > 0 ? authentication.GameData.Achievements.Max(a => a.SlotNo) : 0;

            // Subscribes by the event's action name, so the game server's progression events reach
            // OnServerEvent.
            MonoSingleton<BackendService>.Instance.RegisterServerEventListener(ConnectionType.GameServer, this, AchievementProgressionResponse.ActionName);
            playerData.AchievementsChanged += OnAchievementsChanged;

            // Computed once here, because the AchievementsChanged handler only reacts to later
            // changes.
            UpdateVisibleAchievements();
        }

        /// <summary>
        /// When the server refuses, the callback gets false and the same achievement. On success,
        /// the achievement is marked claimed and the profile is updated before the callback gets
        /// true.
        /// </summary>
        public void ClaimAchievement(PlayerAchievement achievement, Action<bool, PlayerAchievement> callback)
        {
            var parameters = new ClaimAchievementRequest.Params
            {
                PlayerID = CurrentPlayer.Data.User.PlayerId,
                AchievementID = achievement.AchievementId
            };

            var request = new ClaimAchievementRequest(parameters, response =>
            {
                if (!response.IsSuccess)
                {
                    callback?.Invoke(false, achievement);
                    return;
                }

                // The request's ModelDataType names ClaimAchievementResult, so that is the model
                // data a success response carries here.
                var data = (response as ResponseSuccess)?.ModelData as ClaimAchievementResult;
                // This changes the player's achievements, which is what lets the slot show its
                // next unclaimed level.
                playerData.UpdatePlayerAchievementAsClaimed(achievement.AchievementId);
                CurrentPlayer.UpdatePlayerProfile(data.User);
                callback?.Invoke(true, achievement);
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        void IServerEventListener.OnServerEvent(ServerEvent serverEvent)
        {
            // In development builds a payload of the wrong type trips the assert. A null
            // progression or a null list returns without changes.
            var progression = serverEvent.ModelData as AchievementProgressionResponse;
            Debug.Assert(progression != null, "Invalid type of achievement server event");
            if (progression?.Achievements == null)
            {
                return;
            }

            // An achievement the player data does not hold yet is added whole. For a known one,
            // only its progress value is passed on.
            foreach (var achievement in progression.Achievements)
            {
                if (playerData.GetPlayerAchievementById(achievement.AchievementId) == null)
                {
                    playerData.UpdatePlayerAchievement(achievement);
                }
                else
                {
                    playerData.UpdatePlayerAchievementProgress(achievement.AchievementId, achievement.AchievementProgress);
                }
            }
        }

        private void OnAchievementsChanged()
        {
            UpdateVisibleAchievements();
        }

        // Per slot: the unclaimed achievement of the lowest level, or the highest claimed one when all are claimed.
        private void UpdateVisibleAchievements()
        {
            // Achievements without game data are dropped, because slot and level come from it.
            // Example: in a slot with level 1 claimed and levels 2 and 3 unclaimed, level 2 shows;
            // with all three claimed, level 3 shows. First() cannot throw because every group has
            // at least one member. The list follows the order in which slots first appear in
            // playerData.Achievements, not slot number.
            VisibleAchievements = playerData.Achievements
                .Where(a => a.GetAchievementGameData() != null)
                .GroupBy(a => a.GetAchievementGameData().SlotNo)
                .Select(slot => slot.Where(a => !a.IsClaimed).OrderBy(a => a.GetAchievementGameData().AchievementLevel).FirstOrDefault()
                    ?? slot.OrderByDescending(a => a.GetAchievementGameData().AchievementLevel).First())
                .ToList();

            VisibleAchievementsUpdated?.Invoke();
        }
    }
}
