/*
 * Lists the player's quests in a fixed pool of QuestElement slots, sized by the quest slot limit
 * from game config, and reveals the visible ones one after another. Each activation runs Init when
 * the dialog is not yet initialized or a rebuild is pending. Init sorts the quests, binds them to
 * slots in order, starts the staggered reveal coroutine, sets up the NPC panel and marks all
 * quests as seen. A RefreshUI event from any bound element runs Init again. Being hidden
 * mid-reveal stops the coroutine and flags a rebuild for the next activation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.QuestManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using NPC = TaltaTix.Hope.UserAuthentication.NPC;

namespace TaltaTix.Hope.UI.QuestManagement
{
    public class QuestDialog : BaseDialog
    {
        public override DialogLayer GetDialogLayer
        {
            get { return DialogLayer.Normal; }
        }

        [SerializeField] [NotNull] private QuestElement questElementPrefab;

        [SerializeField] [NotNull] private RectTransform questElementContainer;

        [SerializeField] [NotNull] private PrefabPlaceholder npcPanelPlaceholder;

        [SerializeField] [NotNull] private PrefabPlaceholder prefabPlaceholder;

        /// <summary>
        /// Increment added to the wait after each visible element, so the waits grow as 0, d, 2d
        /// and so on through the reveal.
        /// </summary>
        [SerializeField] private float delayToDisplayEachQuestElement;

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Becomes true when a reveal finishes; Init does not set it back to false.
        /// </summary>
        public bool FinishedQuestElementsDisplayTransition { get; private set; }

        public event Action FinishedAllQuestElementsTransition;

        private List<PlayerQuest> sortedQuests = new List<PlayerQuest>();

        /// <summary>
        /// Maps slot index, 0 to QuestSlotLimit - 1, to its element. It is filled once and reused
        /// across Inits.
        /// </summary>
        private Dictionary<int, QuestElement> questElementsLookup = new Dictionary<int, QuestElement>();
        private TopBar topbar;
        private int numberOfVisibleQuests;
        private NpcPanel npcPanel;

        private float calculatedDelayToDisplayEachQuestElement;
        private Coroutine displayCoroutine;
        /// <summary>
        /// Set by OnInactive when a reveal was interrupted, or by callers through
        /// SetShouldReinitialize. OnActive consumes it.
        /// </summary>
        private bool shouldReinitialize;

        public QuestElement GetQuestElementBySlotID(int slotID)
        {
            Debug.Assert(questElementsLookup.ContainsKey(slotID),
                string.Concat("Cannot find quest element for this slot ID: ", slotID));

            return questElementsLookup[slotID];
        }

        /// <summary>
        /// Scans every slot and keeps the last visible, completed one in dictionary enumeration
        /// order. Count + 1 is never a key, so it serves as the not-found marker. On a miss the
        /// code asserts, and the dictionary lookup then throws KeyNotFoundException.
        /// </summary>
        public QuestElement GetCompletedQuestElement()
        {
            int slotID = questElementsLookup.Count + 1;
            foreach (var item in questElementsLookup)
            {
                if (item.Value.IsVisble && item.Value.Quest.IsCompleted())
                {
                    slotID = item.Key;
                }
            }

            Debug.Assert(slotID != (questElementsLookup.Count + 1),
                "Cannot find quest ID for quest element that is completed");

            return GetQuestElementBySlotID(slotID);
        }

        /// <summary>
        /// Returns the first visible element holding the fast-forward searching-time tutorial
        /// quest. If there is none, it asserts and falls back to slot 0.
        /// </summary>
        public QuestElement GetQuestElementForSearchingTimeTutorial()
        {
            foreach (var item in questElementsLookup)
            {
                if (item.Value.IsVisble && item.Value.Quest.IsQuestForFastForwardSearchingTimeTutorial())
                {
                    return item.Value;
                }
            }

            Debug.Assert(false, "Cannot find quest element that contain quest for searching time tutorial");
            return questElementsLookup[0];
        }

        public void SetShouldReinitialize(bool should)
        {
            shouldReinitialize = should;
        }

        /// <summary>
        /// The top bar is created once per dialog instance, not on each Init.
        /// </summary>
        private void Awake()
        {
            topbar = prefabPlaceholder.Instantiate<TopBar>();
            topbar.SetTitle(LocalizationKeyExtension.Get("common/top-bar/title-quest"));
        }

        /// <summary>
        /// Order matters: quests are sorted before being bound to slots, and slots are bound before
        /// the reveal coroutine reads IsVisble. IsInitialized stays false while this runs.
        /// </summary>
        private void Init()
        {
            IsInitialized = false;
            numberOfVisibleQuests = 0;
            SortQuest();
            SetupQuestPanel();
            DisplayQuestElements();
            SetupNpc();
            QuestManager.Instance.MarkAllQuestAsSeen();
            IsInitialized = true;
        }

        private void SetupNpc()
        {
            if (npcPanel == null)
            {
                npcPanel = npcPanelPlaceholder.Instantiate<NpcPanel>();
            }

            npcPanel.SetData(NPC.Commander.GetNPCData(), false);
        }

        private void SetupQuestPanel()
        {
            CreateQuestElementObjects();

            // The pool must hold at least as many slots as there are quests; otherwise
            // SetupQuestElement indexes a missing key and throws.
            Debug.Assert((questElementsLookup.Count >= sortedQuests.Count));

            for (int i = 0; i < sortedQuests.Count; ++i)
            {
                SetupQuestElement(i, sortedQuests[i]);
            }
        }

        private void DisplayQuestElements()
        {
            calculatedDelayToDisplayEachQuestElement = 0;
            // Stops a reveal still in progress so two coroutines never activate elements at once,
            // and restarts the growing delay from zero.
            if (displayCoroutine != null)
            {
                StopCoroutine(displayCoroutine);
            }
            displayCoroutine = StartCoroutine(DisplayQuestElementsRoutine());
        }

        private IEnumerator DisplayQuestElementsRoutine()
        {
            foreach (var item in questElementsLookup)
            {
                if (item.Value.IsVisble)
                {
                    item.Value.gameObject.SetActive(true);
                    item.Value.DisableAllButtons();
                    item.Value.PlayProgressBarProgression();
                    // Each visible element's progress animation must end before its delay and
                    // before the next element starts.
                    yield return new WaitUntil(() => { return item.Value.ProgressBarAnimationEnded; });
                    yield return new WaitForSeconds(calculatedDelayToDisplayEachQuestElement);
                    calculatedDelayToDisplayEachQuestElement += delayToDisplayEachQuestElement;
                }

                // Yields one frame per slot, whether or not the slot is visible.
                yield return null;
            }

            // Clearing the handle lets DisplayQuestElements and OnInactive see that no reveal is
            // running; completion is then published.
            StopCoroutine(displayCoroutine);
            displayCoroutine = null;

            FinishedQuestElementsDisplayTransition = true;
            FinishedAllQuestElementsTransition?.Invoke();
        }

        private void SetupQuestElement(int index, PlayerQuest playerQuest)
        {
            Debug.Assert(questElementsLookup[index] != null);

            // Hierarchy name: e.g. index 0 and data ID 42 give "Slot: 01 | QuestDBID: 42". The
            // literal 0 is always prefixed, so index 9 gives "010".
            questElementsLookup[index].gameObject.name =
                string.Format("Slot: 0{0} | QuestDBID: {1}", index + 1, playerQuest.GameDataID);
            questElementsLookup[index].Init(this, index, playerQuest, true);
            // Kept hidden until the reveal coroutine activates it.
            questElementsLookup[index].gameObject.SetActive(false);
            // Subscribes on every bind. CreateQuestElementObjects unsubscribes each element before
            // the next bind, so handlers do not stack across Inits.
            questElementsLookup[index].RefreshUI += OnQuestElementRefreshedUI;

            if (questElementsLookup[index].IsVisble)
            {
                ++numberOfVisibleQuests;
            }
        }

        /// <summary>
        /// A RefreshUI from any element rebuilds the whole dialog and restarts the reveal.
        /// </summary>
        private void OnQuestElementRefreshedUI()
        {
            Init();
        }

        private void CreateQuestElementObjects()
        {
            // The first call instantiates QuestSlotLimit hidden elements. Later calls reuse them,
            // hiding each one, resetting its visibility and detaching the RefreshUI handler.
            if (questElementsLookup.Count == 0)
            {
                for (int i = 0; i < GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.QuestSlotLimit;
                    ++i)
                {
                    QuestElement questElement =
                        Instantiate(questElementPrefab, questElementContainer);
                    questElementsLookup.Add(i, questElement);
                    questElement.gameObject.SetActive(false);
                }
            }
            else
            {
                foreach (var item in questElementsLookup)
                {
                    item.Value.gameObject.SetActive(false);
                    item.Value.ResetVisibleStatus();
                    item.Value.RefreshUI -= OnQuestElementRefreshedUI;
                }
            }
        }

        private void SortQuest()
        {
            // QuestType is sorted descending, so larger enum values come first. LINQ ordering is
            // stable, so quests equal on all three keys keep their source order.
            sortedQuests = QuestManager.Instance.Quests
                .OrderBy(q => q.IsSearching()) // non-searching quests first
                .ThenByDescending(q => q.GetData().QuestType)
                .ThenBy(q => q.QuestOrder) // lower QuestOrder shows first
                .ToList();
        }

        private bool IsSearchingQuest(PlayerQuest playerQuest)
        {
            return playerQuest.IsSearching();
        }

        /// <summary>
        /// Sorts the given list in place by ascending SearchEndTimeStamp and returns that same
        /// list.
        /// </summary>
        private List<PlayerQuest> SortRegularQuest(List<PlayerQuest> regularQuests)
        {
            Debug.Assert(regularQuests != null, "regular quests cannot be null");
            regularQuests.Sort((PlayerQuest questX, PlayerQuest questY) =>
            {
                return questX.SearchEndTimeStamp.CompareTo(questY.SearchEndTimeStamp);
            });

            return regularQuests;
        }

        private bool IsRegularQuest(PlayerQuest playerquest)
        {
            return playerquest.GetData().QuestType == QuestType.Regular;
        }

        protected override void OnActive()
        {
            // Runs Init on first activation or when a rebuild is pending; otherwise the previous
            // layout and reveal state are kept.
            if (IsInitialized == false || shouldReinitialize)
            {
                Init();
                if (shouldReinitialize)
                {
                    shouldReinitialize = false;
                }
            }
        }

        protected override void OnInactive()
        {
            base.OnInactive();
            // Only an interrupted reveal flags a rebuild, so the next activation replays the
            // reveal from the start.
            if (displayCoroutine != null)
            {
                StopCoroutine(displayCoroutine);
                displayCoroutine = null;
                shouldReinitialize = true;
            }
        }
    }
}
