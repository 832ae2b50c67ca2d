/*
 * Turns quest activity into named analytics events that are sent to
 * AnalyticsManager.Instance.LogEvent with a dictionary of parameters. Three events (activation,
 * progress and completion) are raised by QuestManager, whose events the constructor subscribes to;
 * fast-forward, reroll and claim events are logged only when the matching public Log method is
 * called. Each method builds its parameters from the quest, its GameDataQuest, the player's PVP
 * rating and level, and server time, and runs inside SafeInvoke.Invoke. Quest types are written as
 * strings through the nested AnalyticsQuestType mapping.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Analytics;
using TaltaTix.Backend;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.QuestManagement;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Analytics.Modules
{
    public class HopeAnalyticsQuest : BaseHopeAnalyticsModule
    {
        /// <summary>
        /// Maps the game's QuestType values to the uppercase strings sent as "questType"; the
        /// Tutorial member is paired with QuestType.Event.
        /// </summary>
        private class AnalyticsQuestType : TAStringEnum<AnalyticsQuestType>
        {
            public static readonly AnalyticsQuestType Regular = new AnalyticsQuestType("REGULAR", QuestType.Regular);
            public static readonly AnalyticsQuestType Tutorial = new AnalyticsQuestType("TUTORIAL", QuestType.Event);

            /// <summary>
            /// The game-side quest type this analytics value stands for, which FromQuestType
            /// matches against.
            /// </summary>
            public readonly QuestType QuestType;

            protected AnalyticsQuestType(string value, QuestType questType) : base(value)
            {
                QuestType = questType;
            }

            /// <summary>
            /// Walks Members in order and returns the first whose QuestType equals the argument, so
            /// with duplicate mappings the earlier member wins. A type with no mapped member yields
            /// null, and callers then read Value from that result.
            /// </summary>
            public static AnalyticsQuestType FromQuestType( QuestType questType )
            {
                AnalyticsQuestType result = null;
                foreach ( AnalyticsQuestType questTypeEnum in Members )
                {
                    if ( questTypeEnum.QuestType == questType )
                    {
                        result = questTypeEnum;
                        break;
                    }
                }
                
                return result;
            }
        }
        
        #region Constructors

        /// <summary>
        /// Subscribing requires QuestManager.Instance to exist when this module is built; events
        /// raised before construction are not logged.
        /// </summary>
        public HopeAnalyticsQuest()
        {
            SafeInvoke.Invoke(
            () => 
            {
                QuestManager.Instance.QuestActivated += OnQuestActivated;
                QuestManager.Instance.QuestProgressed += OnQuestProgressed;
                QuestManager.Instance.QuestCompleted += OnQuestCompleted;
            }
            );
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Logs a fast-forward of a quest's search time along with its hard-currency cost.
        /// </summary>
        public void LogQuestFastForward(PlayerQuest quest)
        {
            SafeInvoke.Invoke(
            () => 
            {
                GameDataQuest questData = quest.GetData();
                AnalyticsQuestType questType = AnalyticsQuestType.FromQuestType(questData.QuestType);
                // The price is read from QuestManager here, so it reflects the quest's state when
                // this method runs.
                int requiredHardCurrency = QuestManager.Instance.GetFastForwardSearchingTimePrice(quest);

                // Config limit minus the user's FastForwardLimit field, e.g. a limit of 5 and a
                // field value of 2 log 3.
                int remainingFastForward = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.QuestFastForwardLimit - CurrentPlayer.Data.User.FastForwardLimit;
                // questRemainingSearchTime is fractional hours (90 minutes logs 1.5), and
                // hardCurrencyChange is the negated cost (a cost of 20 logs -20).
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "questLevel", questData.QuestLevel.ToString().ToUpperInvariant() },
                    { "questType", questType.Value },
                    { "questRemainingSearchTime", quest.GetRemainingSearchTime().TotalHours },
                    { "questRemainingFastForward", remainingFastForward },
                    { "pvpRating", Player.User.PVPRating },
                    { "userLevel", Player.User.Level },
                    { "hardCurrencyCost", requiredHardCurrency },
                    { "hardCurrencyChange", -requiredHardCurrency}
                };

                AnalyticsManager.Instance.LogEvent("questFastForwarded", parameters);
            }
            );
        }

        /// <summary>
        /// Logs a fast-forward the player could not take, together with the time left until the
        /// fast-forward reset.
        /// </summary>
        public void LogQuestFastForwardRejected( PlayerQuest quest )
        {
            SafeInvoke.Invoke(
            () => 
            {
                GameDataQuest questData = quest.GetData();
                AnalyticsQuestType questType = AnalyticsQuestType.FromQuestType(questData.QuestType);
                int requiredHardCurrency = QuestManager.Instance.GetFastForwardSearchingTimePrice(quest);
                
                // The reset time comes from game config and is compared with server time rather
                // than device time.
                DateTime rerollTime = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.GetFastForwardResetTime();
                DateTime serverTime = TimeManager.ConvertTimestampToDateTime(BackendService.Instance.ServerTime);
                // Hours until reset, e.g. reset at 18:00 and server time 15:30 gives 2.5. The
                // value is negative once the reset time has passed.
                double remainingHours = (rerollTime - serverTime).TotalHours;
                
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "questLevel", questData.QuestLevel.ToString().ToUpperInvariant() },
                    { "questType", questType.Value },
                    { "questRemainingSearchTime", quest.GetRemainingSearchTime().TotalHours },
                    { "pvpRating", Player.User.PVPRating },
                    { "userLevel", Player.User.Level },
                    { "hardCurrencyCost", requiredHardCurrency },
                    { "questFastForwardResetTime", remainingHours }
                };

                AnalyticsManager.Instance.LogEvent("questFastForwardRejected", parameters);
            }
            );
        }
        
        /// <summary>
        /// Logs a reroll that replaced oldQuest with newQuest, recording the ID, level and progress
        /// of the old quest next to the new one.
        /// </summary>
        public void LogQuestReroll( PlayerQuest newQuest, PlayerQuest oldQuest )
        {
            SafeInvoke.Invoke(
            () => 
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "prevQuestID", oldQuest.GameDataID },
                    { "prevQuestLevel", oldQuest.GetData().QuestLevel.ToString().ToUpperInvariant() },
                    { "prevQuestProgress", oldQuest.GetProgress() },
                    { "questID", newQuest.GameDataID },
                    { "questLevel", newQuest.GetData().QuestLevel.ToString().ToUpperInvariant() },
                    { "pvpRating", Player.User.PVPRating },
                    { "userLevel", Player.User.Level },
                    { "totalBattle", GetTotalBattleCount() }
                };

                AnalyticsManager.Instance.LogEvent("questRerolled", parameters);
            }
            );
        }

        /// <summary>
        /// Logs a refused reroll with the cooldown remaining until the user's next allowed reroll.
        /// </summary>
        public void LogQuestRerollRejected( PlayerQuest quest )
        {
            SafeInvoke.Invoke(
            () => 
            {
                DateTime nowTime = TimeManager.ConvertTimestampToDateTime( BackendService.Instance.ServerTime );
                DateTime rerollTime = CurrentPlayer.Data.User.GetQuestRerollTime();

                // Same subtraction as the fast-forward reset: a reroll time 45 minutes after
                // server time logs 0.75, and a past reroll time logs a negative value.
                double remainingHours = (rerollTime - nowTime).TotalHours;

                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "questID", quest.GameDataID },
                    { "questLevel", quest.GetData().QuestLevel.ToString().ToUpperInvariant() },
                    { "questProgress", quest.GetProgress() },
                    { "questRerollCooldown", remainingHours },
                    { "pvpRating", Player.User.PVPRating },
                    { "userLevel", Player.User.Level },
                    { "totalBattle", GetTotalBattleCount() }
                };
                
                AnalyticsManager.Instance.LogEvent("questRerollRejected", parameters);
            }
            );
        }

        /// <summary>
        /// Called with the level before the claim so the event shows any level change, for example
        /// prevUserLevel 4 with userLevel 5 after a level-up. The optional loot box adds one more
        /// key.
        /// </summary>
        public void LogQuestClaimed( PlayerQuest quest, int oldLevel, long xpEarned, PlayerLootBox lootBoxReward = null )
        {
            SafeInvoke.Invoke(
            () => 
            {
                GameDataQuest questData = quest.GetData();
                AnalyticsQuestType questType = AnalyticsQuestType.FromQuestType(questData.QuestType);
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "questID", quest.GameDataID },
                    { "questLevel", questData.QuestLevel.ToString().ToUpperInvariant() },
                    { "questType", questType.Value },
                    { "pvpRating", Player.User.PVPRating },
                    { "xpEarned", xpEarned },
                    { "prevUserLevel", oldLevel },
                    { "userLevel", Player.User.Level },
                    { "totalBattle", GetTotalBattleCount() }
                };

                // lootBoxID is only added when a loot box is given. Add cannot collide here,
                // because the initializer never sets that key.
                if ( lootBoxReward != null )
                {
                    parameters.Add("lootBoxID", lootBoxReward.LootBoxGameDataID );
                }
                AnalyticsManager.Instance.LogEvent("questClaimed", parameters);
            }
            );
        }

        #endregion

        #region Private Methods      
        /// <summary>
        /// Handler for QuestManager.QuestActivated. activationType.Value supplies the string
        /// recorded as "questActivation".
        /// </summary>
        private void OnQuestActivated(PlayerQuest quest, QuestActivationType activationType)
        {
            SafeInvoke.Invoke(
            () => 
            {
                GameDataQuest questData = quest.GetData();
                AnalyticsQuestType questType = AnalyticsQuestType.FromQuestType(questData.QuestType);
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "questID", quest.GameDataID },
                    { "questLevel", questData.QuestLevel.ToString().ToUpperInvariant() },
                    { "questType", questType.Value },
                    { "questActivation", activationType.Value },
                    { "pvpRating", Player.User.PVPRating },
                    { "userLevel", Player.User.Level },
                    { "totalBattle", GetTotalBattleCount() }
                };

                AnalyticsManager.Instance.LogEvent("questActivated", parameters);
            }
            );
        }
     
        /// <summary>
        /// Handler for QuestManager.QuestCompleted, sending only the quest ID, the battle count
        /// and, when known, the room.
        /// </summary>
        private void OnQuestCompleted(PlayerQuest quest)
        {
            SafeInvoke.Invoke(
            () => 
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "questID", quest.GameDataID },
                    { "totalBattle", GetTotalBattleCount() }
                };
                // roomID is included only when GetEndingBattleRoomID returns a non-empty string,
                // so completions outside a battle leave the key out entirely.
                string roomID = GetEndingBattleRoomID();
                if (!string.IsNullOrEmpty(roomID) )
                    parameters.Add("roomID", roomID );
                AnalyticsManager.Instance.LogEvent("questCompleted", parameters);
            }
            );
        }

        /// <summary>
        /// Handler for QuestManager.QuestProgressed. Progress that completes the quest is not
        /// logged here.
        /// </summary>
        private void OnQuestProgressed(PlayerQuest quest, int previousProgress, bool wasCompleted)
        {
            SafeInvoke.Invoke(
            () => 
            {
                // Skipping here keeps the completing step out of questProgressed.
                if ( wasCompleted )
                    return;
                
                // The float cast avoids integer division, e.g. 3 of 10 gives 0.3 rather than 0. A
                // QuestTypeAmount of 0 does not throw in float division and yields Infinity, or
                // NaN when the previous progress is also 0.
                float previousProgressNormalized = (float)previousProgress / quest.GetData().QuestTypeAmount;

                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "questID", quest.GameDataID },
                    { "prevQuestProgress", previousProgressNormalized },
                    { "questProgress", quest.GetProgress() }
                };
                // Same optional room tag as in OnQuestCompleted.
                string roomID = GetEndingBattleRoomID();
                if (!string.IsNullOrEmpty(roomID) )
                    parameters.Add("roomID", roomID );
                AnalyticsManager.Instance.LogEvent("questProgressed", parameters);
            }
            );
        }       
        #endregion
    }
}
