/*
 * Drives battle replays in two modes kept in replayState: recording, where each finished round's
 * RoundReplayData is uploaded to the backend, and replaying, where a downloaded MatchReplayData is
 * played back one round at a time. Both modes hook OnRoundEnded onto
 * MainGameplayManager.RoundEnded, and CleanUp removes that handler. In replay mode
 * StartMatchReplayFlow must run first: it switches the state, stores the match data and
 * deserializes round 0 before BattleController starts playback. Round navigation loads another
 * round and, through AbortRound, ends the running one; the aborted flag is reported through
 * ReplayRoundFinished when OnRoundEnded next runs.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.Battle.Requests;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MatchHistory;
using TaltaTix.Hope.UI.BattleFlow;
using TaltaTix.Hope.UI.BattleFlow.Introduction;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class ReplayManager : Singleton<ReplayManager>
    {
        /// <summary>
        /// Raised from OnRoundEnded in replay mode; the argument is true when the round ended
        /// through AbortRound rather than on its own.
        /// </summary>
        public event Action<bool> ReplayRoundFinished;

        public bool IsReplaying => replayState == ReplayState.Replaying;
        public bool IsRecording => replayState == ReplayState.Recording;
        public bool IsDisabled => replayState == ReplayState.Disabled;
        public int CurrentReplayRound { get; private set; }
        /// <summary>
        /// Index of the last round: with three recorded rounds MaxRound is 2, so valid rounds are 0
        /// to 2.
        /// </summary>
        public int MaxRound => MatchReplayData.Replay.Length - 1;
        /// <summary>
        /// In recording mode a fresh instance collects the round being played; in replay mode it
        /// holds the current round deserialized by SetReplayRound.
        /// </summary>
        public RoundReplayData RoundReplayData { get; private set; }
        public MatchReplayData MatchReplayData { get; private set; }
        public MatchResult MatchResultData { get; private set; }
        public bool IsPaused => isPaused;
        public bool AutoOpenDialog => autoOpenDialog;
        /// <summary>
        /// Playback speed multiplier; SetSpeed also pushes it into Unity's global Time.timeScale.
        /// </summary>
        public FP Speed { get; private set; }

        private BattleReplayDialog replayDialog;

        private ReplayState replayState = ReplayState.Disabled;
        private bool isPaused;

        /// <summary>
        /// Set by AbortRound and cleared by OnRoundEnded, so it marks only the next round end as
        /// aborted.
        /// </summary>
        private bool aborted;
        /// <summary>
        /// Set by BackToReplayDialog after leaving a replay and cleared when a new replay starts.
        /// </summary>
        private bool autoOpenDialog;

        #region Init

        public void ActivateReplay()
        {
            replayState = ReplayState.Replaying;
            MonoSingleton<MainGameplayManager>.Instance.RoundEnded += OnRoundEnded;
        }

        public void ActivateRecording()
        {
            replayState = ReplayState.Recording;
            // Recording starts with an empty RoundReplayData that the round fills and UploadReplay
            // later sends.
            RoundReplayData = new RoundReplayData();
            MonoSingleton<MainGameplayManager>.Instance.RoundEnded += OnRoundEnded;
        }

        public void Disable()
        {
            replayState = ReplayState.Disabled;
        }

        public bool IsLastRound()
        {
            return CurrentReplayRound >= MaxRound;
        }

        public void StartMatchReplayFlow(MatchReplayData matchReplayData, MatchResult matchResult)
        {
            Debug.Assert(matchReplayData.Replay.Length > 0, "Replay data not exist");
            // Order matters: ActivateReplay must come before SetReplayRound, which asserts the
            // replaying state, and MatchReplayData must be stored before it because SetReplayRound
            // indexes its Replay array.
            ActivateReplay();
            MatchReplayData = matchReplayData;
            MatchResultData = matchResult;
            isPaused = false;
            Speed = (FP) 1;
            SetReplayRound(0);
            autoOpenDialog = false;
            MonoSingleton<BattleController>.Instance.StartReplayFlow();
        }

        #endregion

        #region Change Round

        public void ForwardToNextRound(bool abort = true)
        {
            // At the last round nothing happens, not even an abort; otherwise the next round is
            // loaded first and the running round is then ended through AbortRound.
            if (CurrentReplayRound < MaxRound)
            {
                SetReplayRound(CurrentReplayRound + 1);
                if (abort)
                {
                    AbortRound();
                }
            }
        }

        public void BackwardToPrevRound(bool abort = true)
        {
            // Stops at round 0 in the same way ForwardToNextRound stops at MaxRound.
            if (CurrentReplayRound > 0)
            {
                SetReplayRound(CurrentReplayRound - 1);
                if (abort)
                {
                    AbortRound();
                }
            }
        }

        public void ResetToFirstRound(bool abort = true)
        {
            // Needs no bounds check because StartMatchReplayFlow asserts that at least one round
            // exists.
            CurrentReplayRound = 0;
            SetReplayRound(CurrentReplayRound);
            if (abort)
            {
                AbortRound();
            }
        }

        #endregion

        #region Control Replay

        public void SetPause(bool status)
        {
            isPaused = status;
        }

        public void TogglePause()
        {
            isPaused = !isPaused;
        }

        public void SetAutoOpenDialog(bool status)
        {
            autoOpenDialog = status;
        }

        public void SetSpeed(FP speed)
        {
            Speed = speed;
            // Time.timeScale is global, so every scaled-time system runs faster or slower with the
            // replay; YieldTrigger deadlines use unscaled time and are not affected.
            Time.timeScale = Speed.AsFloat();
        }

        #endregion

        #region Finish Dialog

        public BattleResult GetBattleResult()
        {
            BattleResult battleResult = new BattleResult();

            // Any state other than Win or Lose counts as a draw, so round results Win, Lose and
            // Draw give one win, one loss and one draw.
            foreach (KeyValuePair<int, BattleWinState> pair in MatchResultData.RoundResults)
            {
                switch (pair.Value)
                {
                    case BattleWinState.Win:
                        battleResult.RoundsWins++;
                        break;
                    case BattleWinState.Lose:
                        battleResult.RoundsLost++;
                        break;
                    default:
                        battleResult.RoundsDraw++;
                        break;
                }
            }

            battleResult.Rewards = new BattleRewards()
            {
                SoftCurrency = MatchResultData.PlayerSoftCurrencyEarned,
                PVPRating = MatchResultData.TrophiesWinPlayer,
            };

            battleResult.DamageAvoided = MatchResultData.PlayerDamageAvoided;
            battleResult.DamageDone = MatchResultData.PlayerDamageDone;

            return battleResult;
        }

        #endregion

        #region Cleanup

        public void ExitReplay()
        {
            Debug.Assert(IsReplaying, "This must call in Replay Mode only");
            // The round is aborted and the battle flow stopped before the state becomes Disabled,
            // because OnRoundEnded asserts that the manager is not disabled.
            AbortRound();
            MonoSingleton<BattleController>.Instance.AbortBattleFlow();
            replayState = ReplayState.Disabled;
        }

        public void BackToReplayDialog()
        {
            ExitReplay();
            // Set after ExitReplay so the flag outlives the exit; StartMatchReplayFlow clears it
            // again.
            autoOpenDialog = true;
        }

        public void CleanUp()
        {
            Disable();
            // Restores the normal time scale of 1 that a replay speed change may have altered.
            SetSpeed(FP.One);
            // Removes the handler added by ActivateReplay or ActivateRecording so round ends stop
            // reaching this manager.
            MonoSingleton<MainGameplayManager>.Instance.RoundEnded -= OnRoundEnded;
        }

        #endregion

        #region Utility

        public void InitBattleData(BattleGameplayHolder gameplayHolder)
        {
            // FindObjectOfType returns null when no such component exists, so a
            // PlayerReplayController must already be in the scene; the single player prefab
            // asserted below gets its own controller initialized differently.
            PlayerReplayController startPositionController = GameObject.FindObjectOfType<PlayerReplayController>();
            startPositionController.Initialize(false, gameplayHolder.TrueSyncManager.customConfig.syncWindow);

            GameObject[] prefabs = gameplayHolder.TrueSyncManager.playerPrefabs;
            Debug.Assert(prefabs.Length == 1, "Player Prefabs is incorrect");
            GameObject player = GameObject.Instantiate(prefabs[0]);
            PlayerReplayController replayController = player.GetComponent<PlayerReplayController>();
            replayController.Initialize(true, 0);
        }

        private void SetReplayRound(int replayRound)
        {
            Debug.Assert(IsReplaying, "This must call in Replay Mode only");
            Debug.Assert(replayRound < MatchReplayData.Replay.Length, "Replay round out of range");
            // Each round is stored as a JSON string and deserialized on every round change,
            // replacing the previous RoundReplayData.
            RoundReplayData = JsonConvert.DeserializeObject<RoundReplayData>(MatchReplayData.Replay[replayRound].ReplayData);
            CurrentReplayRound = replayRound;
            if (MonoSingleton<MainGameplayManager>.Instance.BattleDialog != null)
            {
                MonoSingleton<MainGameplayManager>.Instance.BattleDialog.EndOvertime();
            }
        }

        private void OnRoundEnded(BattleRoundResult result)
        {
            Debug.Assert(!IsDisabled);

            // Recording mode uploads the round; replay mode reports it and clears aborted so the
            // next natural round end reports false.
            if (IsRecording)
            {
                UploadReplay(result);
            }
            else
            {
                Debug.Assert(IsReplaying, "Wrong replay state!");
                ReplayRoundFinished?.Invoke(aborted);
                aborted = false;
            }
        }

        private void UploadReplay(BattleRoundResult result)
        {
            UploadReplayRequest.Params requestParams = new UploadReplayRequest.Params
            {
                PlayerID = MonoSingleton<MainGameplayManager>.Instance.LocalUser.PlayerId,
                OpponentID = MonoSingleton<MainGameplayManager>.Instance.RemoteUser.PlayerId,
                Replay = RoundReplayData,
                RoomID =  MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.RoomID,
                Round = MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.GetRoundCount()
            };

            // Draw is checked first, so a result flagged as both drawn and won is sent as a draw.
            if (result.RoundDraw)
            {
                requestParams.RoundResult = (int)BattleResultValues.Draw;
            }
            else if (result.RoundWon)
            {
                requestParams.RoundResult = (int)BattleResultValues.Win;
            }
            else
            {
                requestParams.RoundResult = (int)BattleResultValues.Lose;
            }

            // Clan IDs are copied only when present, leaving the request fields at their defaults
            // otherwise.
            if (MonoSingleton<MainGameplayManager>.Instance.LocalUser.ClanID != null)
            {
                requestParams.PlayerClanID = MonoSingleton<MainGameplayManager>.Instance.LocalUser.ClanID;
            }

            if (MonoSingleton<MainGameplayManager>.Instance.RemoteUser.ClanID != null)
            {
                requestParams.OpponentClanID = MonoSingleton<MainGameplayManager>.Instance.RemoteUser.ClanID;
            }

            // The cleanup in the callback runs whether or not the upload succeeded, and acts on
            // whatever RoundReplayData holds when the response arrives.
            MonoSingleton<BackendService>.Instance.SendRequest(new UploadReplayRequest(requestParams, response =>
            {
                // Replay is memory heavy, clean it up as soon as we're done
                RoundReplayData.RoundCleanUp();

                Debug.Assert(response.IsSuccess, "Replay upload failed!");
            }));
        }

        private void AbortRound()
        {
            // Set before OnRoundEnd so that, when OnRoundEnded handles this round end,
            // ReplayRoundFinished reports it as aborted.
            aborted = true;
            MonoSingleton<MainGameplayManager>.Instance.OnRoundEnd(MonoSingleton<MainGameplayManager>.Instance.MyController);
        }

        #endregion
    }
}
