/*
 * Keeps the player's quest list in step with game-server events and drives the quest requests, UI
 * events and local notifications built on it. Init binds Quests to the player data list, creates
 * the helper managers, registers for four quest actions and builds the index of inactive quests.
 * It sets initialized last, so Update only polls once that index exists. Server events arrive
 * through OnServerEvent and are routed to handlers; new or replaced quests go through
 * UpdatePlayerQuests, which raises activations and rebuilds the inactive index.
 * UpdateInactiveQuests computes the next activation time polled by CheckQuestActivation and
 * reschedules two local notifications. Progress that arrives while in-game notifications are off
 * is buffered and flushed once they are allowed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TaltaTix.Backend;
using TaltaTix.Hope.NotificationManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.QuestManagement.ServerEventResponseData;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Notification.Local;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.QuestManagement
{
    public class QuestManager : MonoSingleton<QuestManager>, IServerEventListener
    {
        /// <summary>
        /// previousProgress and wasCompleted are captured before UpdateProgress applies the server
        /// value, so listeners can compare old and new state.
        /// </summary>
        public delegate void QuestProgressedHandler(PlayerQuest quest, int previousProgress, bool wasCompleted);

        /// <summary>
        /// Raised once after a whole progression batch and after a completion event;
        /// UpdatePlayerQuests does not raise it.
        /// </summary>
        public event Action QuestsStatusChanged;
        /// <summary>
        /// The type is Initial for a newly added quest that is already active, Skip for a quest the
        /// inactive index held that arrives active in an update, and Wait when per-frame polling
        /// finds it has become active.
        /// </summary>
        public event Action<PlayerQuest, QuestActivationType> QuestActivated;
        public event QuestProgressedHandler QuestProgressed;
        public event Action<PlayerQuest> QuestCompleted;

        public List<PlayerQuest> Quests { get; private set; }
        /// <summary>
        /// Quests whose progress arrived while in-game notifications were disallowed; a completed
        /// quest is not added here.
        /// </summary>
        public HashSet<PlayerQuest> PendingToDisplayProgressedQuests { get; private set; }
        /// <summary>
        /// Keyed by QuestDbID, it holds the progress value from the first buffered event. When
        /// flushed, a notification then spans from that value to the current progress.
        /// </summary>
        public Dictionary<string, int> ProgressedQuestsLookup { get; private set; }
        public bool ShouldShowQuestDialog { get; private set; }
        public bool IsInGameNotificationAllowed { get; private set; } = false;

        public QuestDescriptionGenerator DescriptionGenerator { get; private set; }

        private QuestRequestManager requestManager;
        private QuestLocationManager locationManager;

        /// <summary>
        /// Time.unscaledTime at which the earliest inactive quest is due; it is float.MaxValue when
        /// no quest is inactive.
        /// </summary>
        private float nextQuestActivationTime;
        private bool initialized;

        private LocalNotificationData findingCompletedNotification;
        private LocalNotificationData allQuestReadyNotification;
        /// <summary>
        /// Quests that were not active at the last UpdateInactiveQuests, keyed by QuestDbID. It is
        /// used both for polling and for telling Skip activations apart.
        /// </summary>
        private Dictionary<string, PlayerQuest> inactiveQuests;

        public void Init()
        {
            // Quests must be set before UpdateInactiveQuests below, which iterates it.
            Quests = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.PlayerData.Quests;
            PendingToDisplayProgressedQuests = new HashSet<PlayerQuest>();
            ProgressedQuestsLookup = new Dictionary<string, int>();
            
            requestManager = new QuestRequestManager();
            locationManager = new QuestLocationManager();
            DescriptionGenerator = new QuestDescriptionGenerator();

            // All four actions arrive at OnServerEvent, which dispatches on the event's EventType.
            MonoSingleton<BackendService>.Instance.RegisterServerEventListener(ConnectionType.GameServer, this,
                NewQuestResponse.ActionName, QuestProgressionResponse.ActionName, QuestCompleteResponse.ActionName, TutorialFinishedQuestsResponse.ActionName);

            UpdateInactiveQuests();
            Singleton<GameAuthentication<PlayerData, GameData>>.Instance.PlayerData.QuestsChanged += OnQuestChanged;

            initialized = true;
        }

        public void ProceedToQuestLocation(PlayerQuest playerQuest)
        {
            locationManager.ProceedToLocation(playerQuest);
        }

        /// <summary>
        /// Linear search by ID. When nothing matches, it asserts and returns null, which
        /// ClaimQuest, RerollQuest and FastForwardQuest treat as a reason to skip their request.
        /// </summary>
        public PlayerQuest GetQuestByQuestDBId(string questDBId)
        {
            Debug.Assert(!string.IsNullOrEmpty(questDBId));
            Debug.Assert(Quests != null || Quests.Count > 0);
            foreach (var quest in Quests)
            {
                if (quest.QuestDbID == questDBId)
                {
                    return quest;
                }
            }

            Debug.Assert(false, "Cannot find quest by this questDBId: " + questDBId);
            return null;
        }

        /// <summary>
        /// When the quest is unknown or not claimable, no request is sent and claimResult is never
        /// called.
        /// </summary>
        public void ClaimQuest(string questDbID, Action<bool, long, PlayerQuest, PlayerLootBox> claimResult)
        {
            PlayerQuest playerQuest = GetQuestByQuestDBId(questDbID);
            if (playerQuest == null || playerQuest.IsClaimable() == false)
            {
                return;
            }
            requestManager.Claim(playerQuest, claimResult);
        }

        public void RerollQuest(string questDbID, Action<bool, PlayerQuest> rerollResult)
        {
            PlayerQuest playerQuest = GetQuestByQuestDBId(questDbID);
            // Event quests are excluded here, in addition to the quest's own IsRerollable check.
            if (playerQuest == null || playerQuest.GetData().QuestType == QuestType.Event || playerQuest.IsRerollable() == false)
            {
                return;
            }
            requestManager.Reroll(playerQuest, rerollResult);
        }

        public void FastForwardQuest(string questDbID, Action<bool> fastForwardResult)
        {
            PlayerQuest playerQuest = GetQuestByQuestDBId(questDbID);
            if (playerQuest == null)
            {
                return;
            }
            requestManager.FastForwardQuest(playerQuest, fastForwardResult);
        }

        /// <summary>
        /// Only unseen, non-hidden, non-searching quests are sent. Local MarkSeen runs only after
        /// the server reports success, over the ID set captured before the request.
        /// </summary>
        public void MarkAllQuestAsSeen()
        {
            HashSet<string> questIDs = GetNewQuestDbIDs();
            Debug.Assert(questIDs != null, "QuestIDs is not defined");
            if (questIDs.Count > 0)
            {
                requestManager.MarkAllQuestAsSeen(questIDs, result =>
                {
                    if (result)
                    {
                        foreach (var questId in questIDs)
                        {
                            var quest = GetQuestByQuestDBId(questId);
                            quest.MarkSeen();
                        }
                    }
                });
            }
        }

        public List<PlayerQuest> GetUnfinishedQuests()
        {
            List<PlayerQuest> unfinishedQuest = new List<PlayerQuest>();
            foreach (var quest in Quests)
            {
                if (quest.IsCompleted() == false)
                {
                    unfinishedQuest.Add(quest);
                }
            }

            return unfinishedQuest;
        }

        /// <summary>
        /// Tutorial quest at checkpoint Quest2Start is free. Otherwise, 25 remaining minutes with
        /// QuestFastForwardTime 10 and QuestFastForwardPrice 5 gives ceil(2.5) = 3 blocks, for a
        /// price of 15.
        /// </summary>
        public int GetFastForwardSearchingTimePrice(PlayerQuest playerQuest)
        {
            Debug.Assert(playerQuest != null, "PlayerQuest cannot be null");
            if (playerQuest.IsQuestForFastForwardSearchingTimeTutorial()
                && MonoSingleton<TutorialManager>.Instance.Checkpoint == TutorialCheckpoint.Quest2Start)
            {
                return 0;
            }

            Debug.Assert(playerQuest.IsSearching() || playerQuest.IsQuestForFastForwardSearchingTimeTutorial(), "This quest is not in searching or it was finish searching while fast forwarding: " + playerQuest.QuestDbID);
            float searchingTime = (float)playerQuest.GetRemainingSearchTime().TotalMinutes;
            int perTime = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.QuestFastForwardTime;
            int price = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.QuestFastForwardPrice;
            return Mathf.CeilToInt(searchingTime / perTime) * price;
        }

        /// <summary>
        /// Returns the first completed quest in list order, or null when none is completed.
        /// </summary>
        public PlayerQuest GetClaimableQuest()
        {
            PlayerQuest marketName = null;
            foreach (PlayerQuest playerQuest in Quests)
            {
                if (playerQuest.IsCompleted())
                {
                    marketName = playerQuest;
                    break;
                }
            }

            return marketName;
        }

        /// <summary>
        /// Activation polling waits for Init, because inactiveQuests and nextQuestActivationTime
        /// are only valid after it.
        /// </summary>
        void Update()
        {
            if (initialized)
            {
                CheckQuestActivation();
            }
        }

        /// <summary>
        /// Removes removingQuest if it is present. Then, for each non-null updated quest, it drops
        /// any entries with the same QuestDbID and appends the new object at the end of the list.
        /// </summary>
        public void UpdatePlayerQuests(PlayerQuest removingQuest, params PlayerQuest[] updatedQuests)
        {
            string removingQuestDbID = null;
            if (removingQuest != null && Quests.Contains(removingQuest))
            {
                Quests.Remove(removingQuest);
                removingQuestDbID = removingQuest.QuestDbID;
            }

            foreach (var updatedQuest in updatedQuests)
            {
                if (updatedQuest == null) continue;
                
                // Update Quest
                int updatedCount = Quests.RemoveAll(quest => quest.QuestDbID == updatedQuest.QuestDbID);
                Quests.Add(updatedQuest);

                // True only for an ID that was not in the list and is not the removed one. For
                // example, when server quest A is replaced by B, A is removed, B matches no entry
                // and so counts as replaced.
                bool isQuestReplaced = updatedQuest.QuestDbID != removingQuestDbID && updatedCount == 0;
                bool isQuestActive = updatedQuest.IsActive();
                // This reads the inactive index from before this update, because it is rebuilt
                // only after the loop. A quest that was waiting and now arrives active therefore
                // fires Skip.
                bool isQuestWasInactive = inactiveQuests.ContainsKey(updatedQuest.QuestDbID);
                if(isQuestActive == true)
                {
                    if(isQuestReplaced == true || isQuestWasInactive == true)
                    {
                        QuestActivationType activationType = isQuestReplaced ? QuestActivationType.Initial : QuestActivationType.Skip;
                        QuestActivated.InvokeIfNotNull(updatedQuest, activationType);
                    }
                    
                }
            }

            // The rebuild comes before RaiseQuestChanged, so the activation time and notifications
            // match the new list when listeners react.
            UpdateInactiveQuests();
            Singleton<GameAuthentication<PlayerData, GameData>>.Instance.PlayerData.RaiseQuestChanged();
        }

        public void SetShouldShowQuestDialog(bool display)
        {
            ShouldShowQuestDialog = display;
        }
        
        public void SetIsInGameNotificationAllowed(bool allowed)
        {
            IsInGameNotificationAllowed = allowed;
            if (allowed)
            {
                // Turning notifications on flushes whatever progress was buffered while they were
                // off.
                EnqueuePendingInGameNotification();
            }
        }

        private void EnqueuePendingInGameNotification()
        {
            if (PendingToDisplayProgressedQuests.Count > 0)
            {
                foreach (var quest in PendingToDisplayProgressedQuests)
                {
                    Debug.Assert(ProgressedQuestsLookup.ContainsKey(quest.QuestDbID), "Cannot find QuestID: " + quest.QuestDbID);
                    int oldValue = ProgressedQuestsLookup[quest.QuestDbID];
                    // Buffered progress is shown only if its starting value has not passed
                    // QuestTypeAmount. Both buffers are then cleared together so they stay in
                    // sync.
                    if (oldValue <= quest.GetData().QuestTypeAmount)
                    {
                        MonoSingleton<InGameNotificationManager>.Instance.EnqueueNotification(new QuestInGameNotificationData(quest, oldValue, quest.QuestTypeProgress));
                    }
                }

                PendingToDisplayProgressedQuests.Clear();
                ProgressedQuestsLookup.Clear();
            }
        }

        private void UpdateInactiveQuests()
        {
            // Reset to MaxValue so that, with no inactive quest, CheckQuestActivation never passes
            // its time check.
            nextQuestActivationTime = float.MaxValue;
            if (inactiveQuests == null)
            {
                inactiveQuests = new Dictionary<string, PlayerQuest>();
            }
            else
            {
                inactiveQuests.Clear();
            }

            DateTime earliestActivationTime = DateTime.MaxValue;
            DateTime lastActivationTime = DateTime.MinValue;
            PlayerQuest nextActivationQuest = null;
            PlayerQuest lastActivationQuest = null;
            foreach (var quest in Quests)
            {
                if (!quest.IsActive())
                {
                    inactiveQuests.Add(quest.QuestDbID, quest);
                    // The strict comparisons keep the first quest met on ties. With a single
                    // inactive quest, it is both the next and the last one.
                    if (quest.SearchEndTimeStamp < earliestActivationTime)
                    {
                        earliestActivationTime = quest.SearchEndTimeStamp;
                        nextActivationQuest = quest;
                    }

                    if (quest.SearchEndTimeStamp > lastActivationTime)
                    {
                        lastActivationTime = quest.SearchEndTimeStamp;
                        lastActivationQuest = quest;
                    }
                }
            }

            if (earliestActivationTime < DateTime.MaxValue)
            {
                var currentServerTime = TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
                // The offset is taken against server time and rounded up. An end 90.2 s away gives
                // 91, so the check runs at unscaledTime + 91. An end already past gives a negative
                // offset, so the next frame checks.
                float activationIn = Mathf.Ceil((float)(earliestActivationTime - currentServerTime).TotalSeconds);
                nextQuestActivationTime = Time.unscaledTime + activationIn;
            }

            // Both calls run even when no quest is inactive, so earlier notifications are
            // cancelled in every case.
            ScheduleFindingCompletedNotification(nextActivationQuest);
            ScheduleAllQuestReadyNotification(nextActivationQuest, lastActivationQuest);
        }

        private void ScheduleFindingCompletedNotification(PlayerQuest nextActivationQuest)
        {
            if (findingCompletedNotification != null)
            {
                MonoSingleton<LocalNotificationService>.Instance.CancelLocalNotification(findingCompletedNotification);
                findingCompletedNotification = null;
            }

            if (nextActivationQuest == null)
            {
                return;
            }

            string title = "local-notification/quest/finding-completed/header".Get(null, false);
            string message = nextActivationQuest.GetData().LocalizationName.Get(null, false);
            // The fire time is the device clock plus the quest's remaining search time.
            findingCompletedNotification = new LocalNotificationData(title, message, DateTime.Now + nextActivationQuest.GetRemainingSearchTime(), null);
            MonoSingleton<LocalNotificationService>.Instance.ScheduleByData(findingCompletedNotification);
        }

        private void ScheduleAllQuestReadyNotification(PlayerQuest nextActivationQuest, PlayerQuest lastActivationQuest)
        {
            if (allQuestReadyNotification != null)
            {
                MonoSingleton<LocalNotificationService>.Instance.CancelLocalNotification(allQuestReadyNotification);
                allQuestReadyNotification = null;
            }

            if (lastActivationQuest == null)
            {
                return;
            }

            string title = "local-notification/quest/all-quest-ready/header".Get(null, false);
            string message = "local-notification/quest/all-quest-ready/body".Get(null, false);
            allQuestReadyNotification = new LocalNotificationData(title, message, DateTime.Now + lastActivationQuest.GetRemainingSearchTime(), null);
            MonoSingleton<LocalNotificationService>.Instance.ScheduleByData(allQuestReadyNotification);

            if(nextActivationQuest == lastActivationQuest)
            {
                // The next activation is also the last one,
                // so the separate finding completed notification is redundant
                MonoSingleton<LocalNotificationService>.Instance.CancelLocalNotification(findingCompletedNotification);
                findingCompletedNotification = null;
            }
        }

        /// <summary>
        /// When the due time passes but no quest reports active yet, nothing is rebuilt. The time
        /// stays in the past, so the check repeats every frame until one activates.
        /// </summary>
        private void CheckQuestActivation()
        {
            if (Time.unscaledTime < nextQuestActivationTime)
            {
                return;
            }

            bool questActivated = false;
            foreach (var quest in inactiveQuests.Values)
            {
                if (quest.IsActive())
                {
                    QuestActivated.InvokeIfNotNull(quest, QuestActivationType.Wait);
                    questActivated = true;
                }
            }

            // Rebuilding after the loop moves activated quests out of the index and sets the next
            // due time.
            if (questActivated)
            {
                UpdateInactiveQuests();
            }
        }

        /// <summary>
        /// These are the quests MarkAllQuestAsSeen sends: unseen, not hidden and not still
        /// searching.
        /// </summary>
        private HashSet<string> GetNewQuestDbIDs()
        {
            HashSet<string> newQuestDbIDs = new HashSet<string>();
            foreach (var playerQuest in Quests)
            {
                if (playerQuest.IsSeen() == false && playerQuest.IsHidden() == false && playerQuest.IsSearching() == false)
                {
                    newQuestDbIDs.Add(playerQuest.QuestDbID);
                }
            }

            return newQuestDbIDs;
        }

        #region QuestNotification, Apply server event to local data
        void IServerEventListener.OnServerEvent(ServerEvent serverEvent)
        {
            // Each handler receives ModelData through an as cast, so a payload whose subtype does
            // not match its EventType reaches the handler as null.
            Debug.Assert(serverEvent.ModelData is QuestEvent, "Invalid type of quest server event");
            QuestEvent msg = (QuestEvent)serverEvent.ModelData;
            switch (msg.EventType)
            {
                case QuestEvent.Type.NewQuest:
                    HandleNewQuestServerEvent(serverEvent.ModelData as NewQuestResponse);
                    break;
                case QuestEvent.Type.QuestProgression:
                    HandleQuestProgressionServerEvent(serverEvent.ModelData as QuestProgressionResponse);
                    break;
                case QuestEvent.Type.CompletedQuest:
                    HandleQuestCompleteServerEvent(serverEvent.ModelData as QuestCompleteResponse);
                    break;
                case QuestEvent.Type.TutorialFinishedQuests:
                    HandleTutorialFinishedQuestServerEvent(serverEvent.ModelData as TutorialFinishedQuestsResponse);
                    break;
            }
        }

        private void HandleNewQuestServerEvent(NewQuestResponse serverEvent)
        {
            string replaceQuestDBId = serverEvent.QuestToReplaceDBId;
            PlayerQuest quest = null;
            // An empty replace ID means the new quest is added without removing any existing one.
            if (!string.IsNullOrEmpty(replaceQuestDBId))
            {
                quest = GetQuestByQuestDBId(replaceQuestDBId);

            }
            
            UpdatePlayerQuests(quest, serverEvent.NewQuest);
        }

        private void HandleQuestProgressionServerEvent(QuestProgressionResponse serverEvent)
        {
            // Each entry maps a QuestDbID to its new progress value; old state is captured before
            // it is applied.
            foreach (var questInProgress in serverEvent.QuestsInProgress)
            {
                var quest = GetQuestByQuestDBId(questInProgress.Key);
                bool wasCompleted = quest.IsCompleted();
                int previousProgress = quest.QuestTypeProgress;
                
                // Show quest progressed UI
                if (IsInGameNotificationAllowed == false)
                {
                    if (!ProgressedQuestsLookup.ContainsKey(quest.QuestDbID))
                    {
                        ProgressedQuestsLookup.Add(quest.QuestDbID, quest.QuestTypeProgress);
                    }

                    if (!PendingToDisplayProgressedQuests.Contains(quest) && !wasCompleted)
                    {
                        PendingToDisplayProgressedQuests.Add(quest);
                    }
                }
                else if(wasCompleted == false && questInProgress.Value <= quest.GetData().QuestTypeAmount)
                {
                    MonoSingleton<InGameNotificationManager>.Instance.EnqueueNotification(
                        new QuestInGameNotificationData(quest, quest.QuestTypeProgress, questInProgress.Value));
                }
                
                // The progress is applied after the notification decision, so both branches above
                // read the old QuestTypeProgress.
                quest.UpdateProgress(questInProgress.Value);
                QuestProgressed?.Invoke(quest, previousProgress, wasCompleted);
            }
            QuestsStatusChanged?.Invoke();
        }

        private void HandleQuestCompleteServerEvent(QuestCompleteResponse serverEvent)
        {
            // The quest list is not changed here; only QuestCompleted and QuestsStatusChanged are
            // raised.
            var quest = GetQuestByQuestDBId(serverEvent.CompletedQuestDBID);
            QuestCompleted.InvokeIfNotNull(quest);
            QuestsStatusChanged?.Invoke();
        }
        
        private void HandleTutorialFinishedQuestServerEvent(TutorialFinishedQuestsResponse serverEvent)
        {
            // Tutorial completion adds or replaces quests without removing any, and fires
            // activations through the same path as new quests.
            UpdatePlayerQuests(null, serverEvent.NewQuests);
        }

        #endregion

        private void OnQuestChanged()
        {
            
        }
    }
}
