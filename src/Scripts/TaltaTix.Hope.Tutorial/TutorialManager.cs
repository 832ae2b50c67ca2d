/*
 * Singleton that owns all tutorial sets and chooses which one runs. InitTutorial builds the sets
 * from game data, sorts them by priority, restores each set's progress from the player's finished
 * checkpoints, subscribes to dialog events, and selects the first set that can start without
 * starting it. StartTutorial starts that selected set. After each dialog opens or closes, and once
 * all transitions end, the manager selects and starts a set if none is active. It does the same in
 * OnTutorialSetFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TaltaTix.Dialog;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Log;
using TaltaTix.Utilities;
using UnityEngine;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.Tutorial
{
    public class TutorialManager : MonoSingleton<TutorialManager>
    {
        [SerializeField]
        private TutorialUIHandler uiHandler;

        private List<TutorialSet> tutorialSets;
        private TutorialSet activeSet;
        private bool started;

        public TutorialCheckpoint Checkpoint
        {
            get
            {
                return activeSet != null ? activeSet.CurrentCheckpoint : TutorialCheckpoint.None;
            }
        }

        public TutorialUIHandler UIHandler
        {
            get
            {
                return uiHandler;
            }
        }

        public bool IsInitialBattleTutorial()
        {
            return Checkpoint == TutorialCheckpoint.CombatStart ||
                   Checkpoint == TutorialCheckpoint.CombatComplete;
        }

        public void InitTutorial()
        {
            // Runs only once: later calls return at once, so sets are not rebuilt and dialog
            // handlers are not subscribed twice.
            if (started)
            {
                return;
            }
            started = true;
            ValriVex.SetColor(LogChannel.GameChannel4, Color.cyan);
            Dictionary<TutorialSetType, List<TutorialCheckpointData>> sequences = GameAuthentication.Instance.GameData.GetTutorialCheckpoints();
            // The dictionary indexer throws KeyNotFoundException if game data has no checkpoints
            // for any one of these eight set types.
            tutorialSets = new List<TutorialSet>
            {
                new CombatTutorial(this, TutorialSetType.Combat, sequences[TutorialSetType.Combat]),
                new Quest1Tutorial(this, TutorialSetType.Quest1, sequences[TutorialSetType.Quest1]),
                new Quest2Tutorial(this, TutorialSetType.Quest2, sequences[TutorialSetType.Quest2]),
                new CardUpgradeTutorial(this, TutorialSetType.CardUpgrade, sequences[TutorialSetType.CardUpgrade]),
                new PVPRankUpTutorial(this, TutorialSetType.PVPRankUp, sequences[TutorialSetType.PVPRankUp]),
                new SwitchWeaponTutorial(this, TutorialSetType.SwitchWeapon, sequences[TutorialSetType.SwitchWeapon]),
                new JoinClanTutorial(this, TutorialSetType.JoinClan, sequences[TutorialSetType.JoinClan]),
                new ClanTournamentTutorial(this, TutorialSetType.ClanTournament, sequences[TutorialSetType.ClanTournament])
            };
            activeSet = null;
            // Sorts by ascending Priority, so UpdateTutorials tries lower values first. List.Sort
            // is unstable, so sets with equal priority have no fixed order.
            tutorialSets.Sort((set0, set1) =>
            {
                return set0.Priority.CompareTo(set1.Priority);
            });

            //init player finished checkpoint
            Dictionary<string, HashSet<string>> finishedTutorialSet = PlayerManagement.CurrentPlayer.Data.GetFinishedTutorialSets();
            for (int i = 0; i < tutorialSets.Count; i++)
            {
                HashSet<string> finishedSequences;
                // A set with no entry in player data gets null, which makes it NotStarted.
                if (finishedTutorialSet.TryGetValue(tutorialSets[i].Set.Value, out finishedSequences))
                {
                    tutorialSets[i].InitPlayerData(finishedSequences);
                }
                else
                {
                    tutorialSets[i].InitPlayerData(null);
                }
            }

            DialogManager.Instance.DialogOpened += OnDialogOpened;
            DialogManager.Instance.DialogClosed += OnDialogClosed;
            // Passes false, so a set is only selected here. It starts when StartTutorial is
            // called.
            UpdateTutorials(false);
        }

        public void StartTutorial()
        {
            // Does nothing when no set is selected or the selected set already has a sequence
            // running.
            if (activeSet != null && !activeSet.IsRunning())
            {
                activeSet.Start();
            }
        }

        public TutorialSet GetSetByID(TutorialSetType type)
        {
            Debug.Assert(tutorialSets != null, "tutorialSets not initialized!");
            for (int i = 0; i < tutorialSets.Count; i++)
            {
                if (type == tutorialSets[i].Set)
                {
                    return tutorialSets[i];
                }
            }
            Debug.Assert(false, "Set not found!");
            return null;
        }

        public bool IsTutorialFinish()
        {
            bool isFinish = true;
            Dictionary<string, HashSet<string>> finishedTutorialSet = PlayerManagement.CurrentPlayer.Data.GetFinishedTutorialSets();
            foreach (var set in tutorialSets)
            {
                HashSet<string> sequence;
                finishedTutorialSet.TryGetValue(set.Set.Value, out sequence);
                // A set with no record counts as zero finished checkpoints. The method returns
                // false at the first set whose finished count is below its checkpoint count. For
                // example, 2 of 3 checkpoints finished in any set gives false.
                if ((sequence?.Count ?? 0) < set.CheckpointsCount)
                {
                    isFinish = false;
                    break;
                }
            }
            return isFinish;
        }

        public bool ShouldBattleWithAI()
        {
            WeaponType weaponType = PlayerManagement.CurrentPlayer.PresetManager.ActivePreset.WeaponType;
            var cardCount = PlayerManagement.CurrentPlayer.CardManager.Inventory.GetCardsByWeaponCount(weaponType);
            // Returns true only when the player owns fewer cards for the active preset's weapon
            // than the configured preset card amount.
            if (cardCount >= GameAuthentication.Instance.GameData.GameConfig.PresetCardAmount)
            {
                return false;
            }
            return true;
        }

        public void BattleWithAI()
        {
            MonoSingleton<Battle.BattleController>.Instance.StartSingleplayerFlow();
        }

        public void OnTutorialSetFinished()
        {
            activeSet = null;
            UpdateTutorials(true);
        }

        public TutorialSet GetActiveTutorialSet()
        {
            return activeSet;
        }

        public override void Awake()
        {
            base.Awake();
            // The UI handler is set up right after the singleton's own Awake.
            uiHandler.OnAwake();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // The dialog manager may already be gone at shutdown, so handlers are removed only if
            // an instance still exists.
            if (DialogManager.HasInstance)
            {
                DialogManager.Instance.DialogOpened -= OnDialogOpened;
                DialogManager.Instance.DialogClosed -= OnDialogClosed;
            }
        }

        private void UpdateTutorials(bool startSet)
        {
            // Records the top dialog if none is recorded yet, so that screen checks in CanStart
            // have a dialog to compare against.
            if (uiHandler.CurrentShowingDialog == null)
            {
                uiHandler.UpdateCurrentDialog(DialogManager.Instance.GetTopDialog());
            }

            // Finding active set
            if (activeSet == null)
            {
                for (int i = 0; i < tutorialSets.Count; i++)
                {
                    if (tutorialSets[i].CanStart())
                    {
                        activeSet = tutorialSets[i];
                        if (startSet)
                        {
                            tutorialSets[i].Start();
                        }
                        break;
                    }
                }
            }
        }

        private void OnDialogOpened(BaseDialog dialog)
        {
            StartCoroutine(UpdateTutorialSetRoutine());
        }

        private void OnDialogClosed(BaseDialog dialog)
        {
            StartCoroutine(UpdateTutorialSetRoutine());
        }

        private IEnumerator UpdateTutorialSetRoutine()
        {
            // Waits until dialog transitions end, so that the top dialog read next is the one that
            // has settled on screen.
            yield return new WaitAllDialogTransitionEnded();
            uiHandler.UpdateCurrentDialog(DialogManager.Instance.GetTopDialog());
            UpdateTutorials(true);
        }
    }
}
