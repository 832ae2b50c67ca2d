/*
 * Represents one player quest from JSON and derives its state from the server clock and static
 * quest data. The timestamps split a quest's life into three states: hidden before the search
 * starts, searching between start and end, and active from the end onward. The claim, reroll and
 * seen checks build on the active state. Progress is compared with QuestTypeAmount from the lazily
 * cached game data, and UpdateProgress raises PlayerQuestUpdated for listeners.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.Backend;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;


namespace TaltaTix.Hope.UserAuthentication
{
    public class PlayerQuest
    {
        [JsonProperty("player_id")]
        public string PlayerID { get; private set; }

        [JsonProperty("quest_database_id")]
        public string QuestDbID { get; private set; }

        [JsonProperty("quest_game_data_id")]
        public string GameDataID { get; private set; }

        [JsonProperty("quest_type_progress")]
        public int QuestTypeProgress { get; private set; }

        [JsonProperty("quest_order")]
        public int QuestOrder { get; private set; }

        [JsonProperty("start_timestamp")]
        public DateTime SearchStartTimeStamp { get; private set; }

        [JsonProperty("end_timestamp")]
        public DateTime SearchEndTimeStamp { get; private set; }

        [JsonProperty("quest_objective_value")]
        public string QuestObjectiveValue { get; private set; }

        [JsonProperty("quest_objective_type")]
        public QuestObjectiveType? QuestObjectiveType { get; private set; }

        [JsonProperty("is_event")]
        public bool IsEventQuest { get; private set; }

        [JsonProperty("is_new")]
        public bool IsNew { get; private set; }

        private GameDataQuest gameData = null;
        /// <summary>
        /// Looks up the quest by GameDataID on the first call and caches the result.
        /// </summary>
        public GameDataQuest GetData()
        {
            if(gameData == null) 
                gameData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataQuestByID(GameDataID);
            return gameData;
        }

        public bool IsCompleted()
        {
            return QuestTypeProgress >= GetData().QuestTypeAmount;
        }

        /// <summary>
        /// Returns the ratio of progress to target; 3 of 5 gives 0.6. The ratio can exceed 1, and a
        /// target of 0 gives Infinity or NaN from float division.
        /// </summary>
        public float GetProgress()
        {
            return (float)QuestTypeProgress / GetData().QuestTypeAmount;
        }

        public override string ToString()
        {
            return $"GameDataID: {GameDataID} | DBId: {QuestDbID} | QuestName: {GetData().LocalizationName.Get()} | Progress: {GetProgress()}";
        }

        /// <summary>
        /// True once server time reaches the end timestamp, that is, after the search has finished.
        /// </summary>
        public bool IsActive()
        {
            var serverDateTime = TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
            bool canClaim = serverDateTime >= SearchEndTimeStamp;

            return canClaim;
        }

        public bool IsSearching()
        {
            var serverDateTime = TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
            bool isSearch = serverDateTime >= SearchStartTimeStamp && serverDateTime < SearchEndTimeStamp;

            return isSearch;
        }

        /// <summary>
        /// Negative once the end timestamp has passed.
        /// </summary>
        public TimeSpan GetRemainingSearchTime()
        {
            var serverDateTime = TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
            return SearchEndTimeStamp - serverDateTime;
        }

        /// <summary>
        /// When start is before end, this holds only before the search starts.
        /// </summary>
        public bool IsHidden()
        {
            return !IsActive() && !IsSearching();
        }

        public bool IsClaimable()
        {
            return IsActive() && IsCompleted();
        }

        public bool IsRerollable()
        {
            // Cannot reroll event quest
            return IsActive() && !IsCompleted() && !IsEventQuest;
        }

        public bool IsSpecialObjective()
        {
            return !string.IsNullOrEmpty(QuestObjectiveValue);
        }

        /// <summary>
        /// A quest counts as seen only when its IsNew flag is cleared and it is active, so
        /// searching or hidden quests are never seen.
        /// </summary>
        public bool IsSeen()
        {
            return !IsNew && IsActive();
        }

        public void MarkSeen()
        {
            IsNew = false;
        }

        public event Action PlayerQuestUpdated;

        /// <summary>
        /// Replaces progress with the given total rather than adding to it.
        /// </summary>
        public void UpdateProgress(int progress)
        {
            QuestTypeProgress = progress;
            PlayerQuestUpdated?.Invoke();
        }

        public bool IsQuestForFastForwardSearchingTimeTutorial()
        {
            var isEventQuest = GetData().QuestType == QuestType.Event;
            // The Unix epoch serves as the unset value, so both timestamps must be set for the
            // quest to count as already searching.
            var isAlreadySearchingQuest = SearchStartTimeStamp != TimeManager.UnixEpoch
                && SearchEndTimeStamp != TimeManager.UnixEpoch;

            var isCorrectQuest = GetData().ID == Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.FastForwardTutorialQuestID;
            return isCorrectQuest && isEventQuest && isAlreadySearchingQuest;
        }
    }
}
