/*
 * Runs one tutorial set: an ordered list of checkpoints, each played by the TutorialSequence
 * stored under that checkpoint in the sequences map. The manager asks CanStart and then calls
 * Start. Each sequence reports OnSequenceFinished, and that method saves the checkpoint to the
 * backend and to player data, then runs the sequence's sub-checkpoint or the next checkpoint as a
 * coroutine on the manager. When no checkpoint is left, the set is marked finished, raises
 * Finished, tears down its UI and lets the manager choose the next set. Progress is kept in state,
 * CurrentCheckpoint and IsRecoveryCheckpoint.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Dialog;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.UI.BattleFlow;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.Tutorial
{
    public class TutorialSet : ITutorialEventHandler
    {
        public event Action Finished;

        public TutorialSetType Set { get; private set; }
        public int CheckpointsCount { get { return checkpointsData.Count; } }
        public int Priority { get; private set; }
        public bool IsRecoveryCheckpoint { get; private set; }
        public TutorialCheckpoint CurrentCheckpoint { get; private set; }

        /// <summary>
        /// Filled by subclasses. The key is the checkpoint, and sub-checkpoint sequences are stored
        /// here too, under their own keys.
        /// </summary>
        protected Dictionary<TutorialCheckpoint, TutorialSequence> sequences;
        protected readonly List<TutorialCheckpointData> checkpointsData;
        protected readonly TutorialUIHandler uiHandler;
        protected readonly TutorialManager manager;

        private readonly List<TutorialCondition> conditions;
        private readonly TutorialScreen screen;
        private State state;
        /// <summary>
        /// Stays non-null while a sequence coroutine runs. IsRunning reads it, and the manager does
        /// not start the set again while it is set.
        /// </summary>
        private Coroutine activeSequence;

        protected TutorialSet(TutorialManager tutorialManager, TutorialSetType type, List<TutorialCheckpointData> checkpoints)
        {
            Set = type;
            checkpointsData = checkpoints;
            manager = tutorialManager;
            activeSequence = null;
            CurrentCheckpoint = TutorialCheckpoint.None;
            screen = TutorialScreen.None;
            conditions = new List<TutorialCondition>();
            uiHandler = tutorialManager.UIHandler;
            IsRecoveryCheckpoint = false;

            // Priority and screen take the last non-null value across the checkpoints, while the
            // conditions of all checkpoints are collected. For example, priorities null, 3, 5 give
            // a Priority of 5.
            for (int i = 0; i < checkpointsData.Count; i++)
            {
                if (checkpoints[i].Priority.HasValue)
                {
                    Priority = checkpoints[i].Priority.Value;
                }
                if (checkpoints[i].ConditionA != null)
                {
                    conditions.Add(checkpoints[i].ConditionA);
                }
                if (checkpoints[i].ConditionB != null)
                {
                    conditions.Add(checkpoints[i].ConditionB);
                }
                if (checkpoints[i].Screen != null)
                {
                    screen = checkpoints[i].Screen;
                }
            }
            // A set tied to a screen must also define at least one condition.
            Debug.Assert(screen == TutorialScreen.None || conditions.Count > 0, "There is no screen defined in conditional tutorial!");
        }

        public void InitPlayerData(HashSet<string> finishedCheckpoints)
        {
            CurrentCheckpoint = TutorialCheckpoint.None;
            // Null means the player has no record of this set. A finished set is detected only by
            // count: as many finished entries as checkpoints.
            if (finishedCheckpoints == null)
            {
                state = State.NotStarted;
            }
            else if (finishedCheckpoints.Count == checkpointsData.Count)
            {
                state = State.Finished;
            }
            else
            {
                state = State.Started;
                // Resumes at the first checkpoint in list order whose value is not in the finished
                // set. With checkpoints A, B, C and A finished, the set resumes at B with the
                // recovery flag set.
                for (int i = 0; i < checkpointsData.Count; i++)
                {
                    if (!finishedCheckpoints.Contains(checkpointsData[i].Checkpoint.Value))
                    {
                        IsRecoveryCheckpoint = true;
                        CurrentCheckpoint = checkpointsData[i].Checkpoint;
                        break;
                    }
                }

                Debug.Assert(CurrentCheckpoint != TutorialCheckpoint.None, "Current Tutorial checkpoint not found!!!");
            }
        }

        protected void ValidateSequences()
        {
        }

        public bool IsActive()
        {
            return state == State.Started;
        }

        public bool IsFinished()
        {
            return state == State.Finished;
        }

        public bool CanStart()
        {
            if (IsFinished())
            {
                return false;
            }

            // A resumed set skips the screen and condition checks, so it can restart on any
            // dialog.
            if (IsRecoveryCheckpoint)
            {
                Debug.Assert(state == State.Started, "Recovery checkpoint is set but state is not started!");
                return true;
            }

            Debug.AssertFormat(state == State.NotStarted, "Invalid tutorial state {0} {1}", Set, state);
            // A new set can start only when it is shown on its screen, if it has one, and every
            // one of its conditions is met.
            return IsConditionMet();
        }

        public void Start()
        {
            Debug.Assert(CanStart(), "Can't start tutorial!!!");

            // No checkpoint means a fresh set. StartSet registers the set and selects the first
            // checkpoint. A resumed set keeps the checkpoint chosen in InitPlayerData.
            if (CurrentCheckpoint == TutorialCheckpoint.None)
            {
                StartSet();
            }

            Debug.Assert(CurrentCheckpoint != TutorialCheckpoint.None, "Tutorial checkpoint can't be null!");
            // Throws KeyNotFoundException if no sequence is registered for the checkpoint.
            activeSequence = manager.StartCoroutine(sequences[CurrentCheckpoint].Routine());
        }

        public bool IsRunning()
        {
            return activeSequence != null;
        }

        private bool IsConditionMet()
        {
            if (screen != TutorialScreen.None && !screen.MatchDialog(uiHandler.CurrentShowingDialog))
            {
                return false;
            }
            for (int i = 0; i < conditions.Count; i++)
            {
                if (!conditions[i].IsConditionMet())
                {
                    return false;
                }
            }
            return true;
        }

        private TutorialCheckpoint GetNextCheckpoint(TutorialCheckpoint checkpoint)
        {
            // Returns the checkpoint after the given one, or None after the last one. With
            // checkpoints A, B, C, A gives B and C gives None. If the given checkpoint is not in
            // the list, index stays 0 and the assert fires.
            var index = 0;
            for (int i = 0; i < checkpointsData.Count; i++)
            {
                if (checkpointsData[i].Checkpoint == checkpoint)
                {
                    index = i + 1;
                    break;
                }
            }
            Debug.Assert(index > 0, "Checkpoint not found in checkpoint data!");

            if (index < checkpointsData.Count)
            {
                return checkpointsData[index].Checkpoint;
            }

            return TutorialCheckpoint.None;
        }

        void ITutorialEventHandler.OnSequenceFinished(TutorialSequence sequence)
        {
            IsRecoveryCheckpoint = false;
            activeSequence = null;

            uiHandler.HideBlockInputObject(DialogManager.Instance.GetTopDialog() is MatchmakingDialog);
            // A sub-checkpoint is not saved. Progress moves on from CurrentCheckpoint, which still
            // holds the main checkpoint that started the sub-sequence.
            if (sequence.IsSubCheckpoint)
            {
                PlayNextCheckpoint(CurrentCheckpoint);
                uiHandler.HideBlockInputObject(true);
            }
            else
            {
                // The main checkpoint is saved first. Only after the callback reports success does
                // the set start its sub-sequence or the next checkpoint.
                SaveCheckpoint(sequence.Checkpoint, (saved)=>
                {
                    if (saved)
                    {
                        if (sequence.SubCheckpoint != TutorialCheckpoint.None)
                        {
                            Debug.Assert(sequences.ContainsKey(sequence.SubCheckpoint), "Sub-checkpoint is missing from Sequences");
                            // CurrentCheckpoint stays on the main checkpoint, so that when the
                            // sub-sequence finishes, the set advances from the main checkpoint.
                            CurrentCheckpoint = sequence.Checkpoint;
                            activeSequence = manager.StartCoroutine(sequences[sequence.SubCheckpoint].Routine());
                            uiHandler.HideBlockInputObject(true);
                            return;
                        }
                        PlayNextCheckpoint(sequence.Checkpoint);
                    }
                    uiHandler.HideBlockInputObject(true);
                });
            }
        }

        private void PlayNextCheckpoint(TutorialCheckpoint currentSequenceCheckpoint)
        {
            CurrentCheckpoint = GetNextCheckpoint(currentSequenceCheckpoint);
            Debug.Assert(CurrentCheckpoint == TutorialCheckpoint.None ||
                         sequences.ContainsKey(CurrentCheckpoint), "Tutorial checkpoint routine not implemented: " + CurrentCheckpoint);

            // If the next checkpoint is None or has no sequence, the set counts as finished.
            if (CurrentCheckpoint != TutorialCheckpoint.None && sequences.ContainsKey(CurrentCheckpoint))
            {
                activeSequence = manager.StartCoroutine(sequences[CurrentCheckpoint].Routine());
            }
            else
            {
                state = State.Finished;
                // The order matters: listeners hear Finished before CleanUp stops the manager's
                // coroutines and destroys the panel, and the manager then selects the next set.
                ActionExtensions.InvokeIfNotNull(Finished);
                CleanUp();
                manager.OnTutorialSetFinished();
            }
        }

        private void SaveCheckpoint(TutorialCheckpoint checkpoint, Action<bool> callback)
        {
            #region Backend
            // Sends the checkpoint to the backend, then records it in local player data. The
            // callback is invoked with true right after the local record, without waiting on the
            // request.
            MonoSingleton<BackendService>.Instance.SendRequest(new SaveTutorialCheckpoint(GameAuthentication.Instance.PlayerData.User.PlayerId, Set.Value, checkpoint.Value));
            #endregion
            #region Client
            GameAuthentication.Instance.PlayerData.FinishTutorialCheckpoint(Set, checkpoint);
            callback?.Invoke(true);
            #endregion

            // Log analytics event
            MonoSingleton<HopeAnalytics>.Instance.Tutorial.LogCheckpointPassed(Set, checkpoint);
            // The tutorial counts as ended only when every set has as many finished checkpoints as
            // it has checkpoints.
            if (MonoSingleton<TutorialManager>.Instance.IsTutorialFinish())
            {
                MonoSingleton<HopeAnalytics>.Instance.Tutorial.LogTutorialEnded();
            }
        }

        private void StartSet()
        {
            #region Backend
            MonoSingleton<BackendService>.Instance.SendRequest(new CreateTutorialSet(GameAuthentication.Instance.PlayerData.User.PlayerId, Set.Value));
            #endregion
            #region Client
            GameAuthentication.Instance.PlayerData.StartTutorialSet(Set);
            // The first checkpoint in the list starts a fresh set, and checkpointsData must not be
            // empty.
            CurrentCheckpoint = checkpointsData[0].Checkpoint;
            state = State.Started;
            #endregion
        }

        private void CleanUp()
        {
            // Stops every coroutine running on the manager, not only this set's sequence.
            manager.StopAllCoroutines();
            activeSequence = null;
            uiHandler.DestroyTutorialPanel();
        }

        TutorialUIHandler ITutorialEventHandler.UIHandler { get { return uiHandler; } }
    }
}
