/*
 * Owns the logged-in player. Once authentication reports that all data is available, it builds and
 * initializes the current Player and then manages free loot box local notifications for it. Init
 * must be called before the AllDataAvailable event fires; otherwise the handler is never attached
 * and CurrentPlayer stays unset. After that, every application pause schedules reminder
 * notifications, and ScheduleFreeLootBoxAvailableNotification can be called again whenever the
 * reward state changes. CreateOpponent builds separate Player objects from matchmaking data
 * without touching CurrentPlayer.
 */
using System;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Notification.Local;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.PlayerManagement
{
    public class PlayerManager : Singleton<PlayerManager>
    {
        /// <summary>
        /// Raised once the current player has been created and initialized, so listeners can read
        /// CurrentPlayer immediately.
        /// </summary>
        public event Action CurrentPlayerAvailable;

        public Player CurrentPlayer { get; private set; }

        /// <summary>
        /// The pending "loot box available" notification, kept so it can be cancelled once the
        /// reward becomes claimable; null when none is tracked.
        /// </summary>
        private LocalNotificationData freeLootBoxNotification;

        public void Init()
        {
            Singleton<GameAuthentication<PlayerData, GameData>>.Instance.AllDataAvailable += OnAllDataAvailable;
        }

        private void OnAllDataAvailable()
        {
            Debug.Assert(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.PlayerData != null, "Player data should never be null");
            Debug.Assert(!PlayerManagement.CurrentPlayer.Exists, "CurrentPlayer should exist");

            // The player must be built and initialized before the scheduling below, which reads
            // CurrentPlayer.Data.
            CurrentPlayer = new Player(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.PlayerData);
            CurrentPlayer.Init();

            ScheduleFreeLootBoxAvailableNotification();

            // Both handlers run on every application pause, and each schedules a new notification
            // timed from the moment of the pause.
            MonoSingleton<LocalNotificationService>.Instance.ApplicationPaused += ScheduleFreeLootBoxClaimReminderNotification;
            MonoSingleton<LocalNotificationService>.Instance.ApplicationPaused += ScheduleFreeLootBoxReturnReminderNotification;

            // Raised last so subscribers see a fully initialized player whose notification is
            // already set up.
            CurrentPlayerAvailable?.Invoke();
        }

        public Player CreateOpponent(MatchmakingUserData data)
        {
            // Opponents are built straight from matchmaking data; they are neither initialized nor
            // stored here.
            return new Player(new PlayerData(data.User, data.Equipments, data.Cards, data.EquipmentPresets, data.CardPresets));
        }

        public void ScheduleFreeLootBoxAvailableNotification()
        {
            // When the reward can already be claimed there is nothing to announce, so any tracked
            // pending notification is cancelled; otherwise one is scheduled for when the cooldown
            // ends.
            if (CurrentPlayer.Data.IsDailyRewardAvailable(DailyRewardType.LootBox))
            {
                if (freeLootBoxNotification != null)
                {
                    MonoSingleton<LocalNotificationService>.Instance.CancelLocalNotification(freeLootBoxNotification);
                    freeLootBoxNotification = null;
                }
            }
            else
            {
                string header = "local-notification/daily-rewards/free-lootbox/available/header".Get();
                string body = "local-notification/daily-rewards/free-lootbox/available/body".Get();
                // Fires when the cooldown runs out; for example, with 3 hours of cooldown
                // remaining, the notification fires 3 hours from now.
                DateTime fireTime = DateTime.Now + CurrentPlayer.Data.GetRemainingDailyRewardCooldownTime(DailyRewardType.LootBox);
                freeLootBoxNotification = new LocalNotificationData(header, body, fireTime);
                MonoSingleton<LocalNotificationService>.Instance.ScheduleByData(freeLootBoxNotification);
            }
        }

        private void ScheduleFreeLootBoxClaimReminderNotification()
        {
            // The claim reminder is scheduled only when the reward is claimable at pause time; the
            // delay is a configured number of hours, so a value of 2 fires two hours after the
            // pause.
            if (CurrentPlayer.Data.IsDailyRewardAvailable(DailyRewardType.LootBox))
            {
                MonoSingleton<LocalNotificationService>.Instance
                .ScheduleAtTime(
                    DateTime.Now.AddHours(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.FreeLootBoxClaimReminderNotificationTime),
                    "local-notification/daily-rewards/free-lootbox/claim-reminder/header".Get(),
                    "local-notification/daily-rewards/free-lootbox/return-reminder/body".Get());
            }
        }

        /// <summary>
        /// Scheduled on every pause regardless of reward state, using the configured
        /// return-reminder delay in hours.
        /// </summary>
        private void ScheduleFreeLootBoxReturnReminderNotification()
        {
            MonoSingleton<LocalNotificationService>.Instance
                .ScheduleAtTime(
                    DateTime.Now.AddHours(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.FreeLootBoxReturnReminderNotificationTime),
                    "local-notification/daily-rewards/free-lootbox/return-reminder/header".Get(),
                    "local-notification/daily-rewards/free-lootbox/return-reminder/body".Get());
        }
    }
}
