/*
 * Collects round outcomes and per-round statistics into a BattleResult for one battle, works out
 * the winner, and reports the match end through EndPVPMatchRequestManager. Reset(type) clears the
 * state and selects the request type, OnMatchFound stores the matchmaking and player data, and
 * OnRoundFinished folds in each round. OnBattleFinished needs SetBattleEndReason called first,
 * then sends the end request, and the request's callbacks write rewards, rank and clan score back
 * into this object. SyncBattleEndData runs as a coroutine so both peers settle on the winner's
 * emote. SetReplayRoundData rebuilds the round counts during replays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using TaltaTix.Backend;
using TaltaTix.Dialog;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.MatchHistory;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UI.BattleFlow;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Battle
{
    /// <summary>
    /// Totals for a whole battle, passed as the "battle_stats" request parameter. The JsonProperty
    /// names set the key of each statistic field.
    /// </summary>
    public class BattleResult : RequestParameter
    {
        public BattleWinState WinState
        {
            get
            {
                // An opponent disconnect counts as a win whatever the round counts are.
                if (OpponentDisconnected)
                {
                    return BattleWinState.Win;
                }

                // One win, one loss and one draw gives Draw, as do exactly two draws. Otherwise
                // more wins than losses gives Win. For example 2 wins and 1 loss is Win, and 1 win
                // and 2 losses is Lose. Any other tie of wins and losses falls to Lose.
                return RoundsWins == 1 && RoundsLost == 1 && RoundsDraw == 1 ||
                       RoundsDraw == 2 ? BattleWinState.Draw :
                    (RoundsWins > RoundsLost ? BattleWinState.Win : BattleWinState.Lose);
            }
        }

        public int RoundsWins;
        public int RoundsLost;
        public int RoundsDraw;
        public bool OpponentDisconnected = false;
        public BattleRewards Rewards;

        [JsonProperty("damage_highest")] public int DamageHighest;
        [JsonProperty("damage_done")] public int DamageDone;
        [JsonProperty("damage_avoided")] public int DamageAvoided;
        [JsonProperty("flawless")] public bool FlawlessVictory;
        [JsonProperty("consecutive_hit")] public int LongestConsecutiveHit;
        [JsonProperty("success_dodge")] public int SuccessDodge;
        [JsonProperty("success_parry")] public int SuccessParry;
        /// <summary>
        /// Gets one entry per finished round.
        /// </summary>
        [JsonProperty("hp_remaining")] public List<int> HPRemaining = new List<int>(3);
        /// <summary>
        /// Only gets an entry for rounds that report a final-hit card id, so it can be shorter than
        /// HPRemaining.
        /// </summary>
        [JsonProperty("final_hit")] public List<string> FinalHitCards = new List<string>(3);
        /// <summary>
        /// Maps a card id to the number of times it was used, summed over all rounds.
        /// </summary>
        [JsonProperty("card_data")] public Dictionary<string, int> UsedCards = new Dictionary<string, int>(16);

        /// <summary>
        /// Starts at float.MaxValue so the first Min call takes that round's time. It stays at
        /// MaxValue if no round is recorded.
        /// </summary>
        [JsonProperty("round_time")] public float MinRoundTime = float.MaxValue;
    }

    public struct BattleRewards
    {
        [JsonProperty("soft_currency")]
        public long SoftCurrency { get; set; }

        [JsonProperty("pvp_rating")]
        public long PVPRating { get; set; }

        [JsonProperty("points_earned")]
        public long PointsEarned { get; set; }
    }

    public class BattleDataManager
    {

        private MatchmakingData MatchmakingData;
        private readonly EndPVPMatchRequestManager endPVPMatchRequestManager;

        /// <summary>
        /// The battle is decided once wins plus draws, or losses plus draws, pass one. For example
        /// one win and one draw gives 2 &gt; 1, so it is finished.
        /// </summary>
        public bool BattleFinished => battleResult.RoundsWins + battleResult.RoundsDraw > 1 ||
                                      battleResult.RoundsLost + battleResult.RoundsDraw > 1;

        /// <summary>
        /// True as soon as any round outcome has been counted.
        /// </summary>
        public bool BattlePartiallyFinished => battleResult.RoundsWins + battleResult.RoundsDraw +
                                               battleResult.RoundsLost > 0;

        public int RoundWin => battleResult.RoundsWins;

        public int RoundsLost => battleResult.RoundsLost;

        public int RoundsDraw => battleResult.RoundsDraw;
        public bool IsRankUpdatedAfterBattle { get; private set; }
        public int RankBeforeBattle { get; private set; }
        public int RankAfterBattle { get; private set; }
        public long ClanTotalTournamentScore { get; private set; }

        public readonly List<BattleRoundResult> RoundResults  = new List<BattleRoundResult>(3);
        private BattleResult battleResult = new BattleResult();

        public PlayerBattleData LocalBattleData { get; private set; }

        public PlayerBattleData RemoteBattleData { get; private set; }

        public BattleEndReason BattleEndReason { get; private set; }
        public bool ResultDataReceived { get; private set; }
        public string RoomID => MatchmakingData.RoomId;
        public bool WasMatchFound { get; private set; }

        public GameDataEmote WinnerEmote { get; private set; }
        public GameDataExecution WinnerExecution { get; private set; }

        /// <summary>
        /// The request manager keeps this instance so its response callbacks can store rewards,
        /// rank and clan score here.
        /// </summary>
        public BattleDataManager()
        {
            endPVPMatchRequestManager = new EndPVPMatchRequestManager(this);
        }

        /// <summary>
        /// Call before each battle. The type picks the end request that OnBattleFinished will send
        /// later. Matchmaking data, player data, WinnerEmote and WinnerExecution are not cleared
        /// here; later calls overwrite them.
        /// </summary>
        public void Reset(BattleType type)
        {
            // Uses a new instance instead of clearing fields, so the lists, the card map and
            // MinRoundTime start from their initial values.
            battleResult = new BattleResult()
            {
                OpponentDisconnected = false
            };
            ResultDataReceived = false;
            IsRankUpdatedAfterBattle = false;
            RoundResults.Clear();
            endPVPMatchRequestManager.Reset(type);
            ClanTotalTournamentScore = 0;
            BattleEndReason = BattleEndReason.None;
            WasMatchFound = false;
        }

        public void SetBattleEndReason(BattleEndReason reason)
        {
            BattleEndReason = reason;
        }

        public void OnRoundFinished(BattleRoundResult result)
        {
            RoundResults.Add(result);

            // A draw is checked before RoundWon, so a round marked as a draw is never counted as a
            // win.
            if (result.RoundDraw)
            {
                battleResult.RoundsDraw++;
            }
            else if (result.RoundWon)
            {
                battleResult.RoundsWins++;
            }
            else
            {
                battleResult.RoundsLost++;
            }

            // Highest damage and longest hit chain keep the maximum over rounds. Damage, dodge and
            // parry counts are summed.
            battleResult.DamageHighest = Mathf.Max(battleResult.DamageHighest, result.DamageHighest);
            battleResult.DamageAvoided += result.DamageAvoided;
            battleResult.DamageDone += result.DamageDone;
            battleResult.SuccessDodge += result.SuccessDodge;
            battleResult.SuccessParry += result.SuccessParry;
            battleResult.HPRemaining.Add(result.RemainingHP);
            if (result.FinalHitCardId != null)
            {
                battleResult.FinalHitCards.Add(result.FinalHitCardId);
            }

            // Becomes true if any single round was flawless, and stays true.
            battleResult.FlawlessVictory |= result.FlawlessVictory;
            // Keeps the shortest round time seen.
            battleResult.MinRoundTime = Mathf.Min(battleResult.MinRoundTime, result.RoundTime);

            foreach (var cardInfo in result.UsedCards)
            {
                // TryGetValue leaves amount at 0 for a new card. A card used 2 times in one round
                // and 3 in the next ends up at 5.
                battleResult.UsedCards.TryGetValue(cardInfo.Key, out int amount);
                battleResult.UsedCards[cardInfo.Key] = amount + cardInfo.Value;
            }

            battleResult.LongestConsecutiveHit =
                Mathf.Max(battleResult.LongestConsecutiveHit, result.LongestConsecutiveHit);
        }

        /// <summary>
        /// Returns null for a Draw, because only Win and Lose set a controller.
        /// </summary>
        public PlayerController GetWinner()
        {
            PlayerController winner = null;

            switch (battleResult.WinState)
            {
                case BattleWinState.Win:
                    winner = MonoSingleton<MainGameplayManager>.Instance.MyController;
                    break;
                case BattleWinState.Lose:
                    winner = MonoSingleton<MainGameplayManager>.Instance.EnemyController;
                    break;
            }

            return winner;
        }

        /// <summary>
        /// Coroutine that both peers must run so BattleSync can exchange data. On a draw or an AI
        /// winner it acknowledges null and stops, so WinnerEmote and WinnerExecution are not set.
        /// </summary>
        public IEnumerator SyncBattleEndData(BattleSync battleSync)
        {
            var winner = GetWinner();
            if (winner == null || winner.IsAI)
            {
                yield return battleSync.Acknowledge(null);
                yield break;
            }

            string emoteID = null;
            bool isMywinner = winner.IsMyController();
            if (isMywinner)
            {
                // Only the winner picks an emote. It indexes the active emotes by the gameplay
                // randomizer seed modulo their count; a seed of 7 with 3 emotes picks index 1. The
                // loser sends null.
                var seed = MonoSingleton<MainGameplayManager>.Instance.Randomizer.GetSeed();
                var emotes = CurrentPlayer.EmoteManager.Inventory.CurrentActivatedEmotes();
                Debug.Assert(emotes.Count > 0, "CurrentActivatedEmotes.Count > 0");
                emoteID = emotes[seed % emotes.Count].GameDataID;
            }

            // Send/Receive emote data from other player
            var dataAck = battleSync.Acknowledge(emoteID);
            yield return dataAck;
            Debug.Assert(dataAck.Payload is string, "Invalid emote data!");
            // Both sides take the emote id from the acknowledged payload, not from their own pick.
            // This lets the loser receive the winner's choice.
            emoteID = (string)dataAck.Payload;
            WinnerEmote = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData
                .GetGameDataEmoteById(emoteID);

            // The execution comes from the weapon type and rarity of the winner's last hitting
            // card. If there is no such card, WinnerExecution keeps its earlier value.
            string lastHitCardId = winner.BattleController.LastHitAttackCardId;
            if (!string.IsNullOrEmpty(lastHitCardId))
            {
                var card = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData
                    .GetGameDataCardById(lastHitCardId);
                WinnerExecution =
                    Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData
                        .GetGameDataExecutionByWeaponType(card.WeaponType, card.Rarity);
            }
        }

        public BattleRoundResult GetLastRoundResult()
        {
            // Needs at least one finished round; an empty list fails the index.
            Debug.Assert(RoundResults.Count > 0, "Round hasn't finished!");
            return RoundResults[RoundResults.Count - 1];
        }

        /// <summary>
        /// BattleEndReason must be set beforehand. ResultDataReceived becomes true immediately for
        /// the initial tutorial battle and for a local disconnect, because no request is sent in
        /// those cases. Otherwise it becomes true only when the backend replies.
        /// </summary>
        public void OnBattleFinished()
        {
            Debug.Assert(BattleEndReason != BattleEndReason.None, "Battle end reason is not set!");
            Debug.Assert(!ResultDataReceived, "Result data already received!");
            Debug.Assert(CurrentPlayer.Data.User.PlayerId == MatchmakingData.PlayerId,
                "Matchmaking player ID doesn't match local player!");

            // No end request for tutorial battles
            if (MonoSingleton<TutorialManager>.Instance.IsInitialBattleTutorial())
            {
                ResultDataReceived = true;
                return;
            }

            if (BattleEndReason == BattleEndReason.OpponentDisconnected)
            {
                // Setting this before building the request forces WinState to Win in the data that
                // is sent.
                battleResult.OpponentDisconnected = true;
            }
            else if (BattleEndReason == BattleEndReason.PlayerDisconnected)
            {
                ResultDataReceived = true;
                return;
            }

            var requestParams = new EndPVPMatchRequestManager.RequestParams()
            {
                PlayerID = CurrentPlayer.Profile.PlayerId,
                Data = MatchmakingData,
                Result = battleResult,
                BattleType = MonoSingleton<BattleController>.Instance.Type
            };

            // The manager runs this callback before it checks for success, so ResultDataReceived
            // also turns true after a failed request.
            endPVPMatchRequestManager.SendRequest(requestParams, () => { ResultDataReceived = true; });
        }

        public void OnMatchFound(MatchmakingData data)
        {
            WasMatchFound = true;
            SetMatchmakingData(data);
            SetLocalBattleData(new PlayerBattleData(data.PlayerData));
            SetRemoteBattleData(new PlayerBattleData(data.OpponentData));
            // Finding a match also stops the background sound group right away.
            Singleton<TaltaTix.Sound.SoundManager>.Instance.Stop(TaltaTix.Sound.Enum.SoundGroupID.Background, false, 0f);
        }

        public PVPRank GetMinPVPRank()
        {
            // Uses the lower PVP rating of the two players to choose the rank.
            var minRating = Math.Min(LocalBattleData.Player.PVPRating, RemoteBattleData.Player.PVPRating);
            return Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData
                .GetPVPRankByRating(minRating);
        }

        public void SetMatchmakingData(MatchmakingData data)
        {
            Debug.Assert(CurrentPlayer.Data.User.PlayerId == data.PlayerId,
                "Matchmaking player ID doesn't match local player!");
            MatchmakingData = data;
        }

        public void SetLocalBattleData(PlayerBattleData localData)
        {
            LocalBattleData = localData;
        }

        public void SetRemoteBattleData(PlayerBattleData remoteData)
        {
            RemoteBattleData = remoteData;
        }

        public int GetRoundCount()
        {
            return RoundResults.Count;
        }

        public BattleResult GetBattleResult()
        {
            return battleResult;
        }

        public void SetBattleResultReward(BattleRewards battleRewards)
        {
            battleResult.Rewards = battleRewards;
        }

        /// <summary>
        /// IsRankUpdatedAfterBattle is true only when the two ranks differ.
        /// </summary>
        public void SetRankBeforeAndAfterBattle(int rankBefore, int rankAfter)
        {
            IsRankUpdatedAfterBattle = rankBefore != rankAfter;
            RankBeforeBattle = rankBefore;
            RankAfterBattle = rankAfter;
        }

        public void SetClanTotalTournamentScore(long score)
        {
            ClanTotalTournamentScore = score;
        }

        /// <summary>
        /// During replay, rebuilds only the win, loss and draw counts from the first `round`
        /// recorded outcomes. With round = 2 and outcomes Win, Lose this gives one win and one
        /// loss. The other statistics stay as they are.
        /// </summary>
        public void SetReplayRoundData(MatchResult replayResult, int round)
        {
            Debug.Assert(Singleton<ReplayManager>.Instance.IsReplaying, "This can be called only during replay!");

            battleResult.RoundsDraw = 0;
            battleResult.RoundsWins = 0;
            battleResult.RoundsLost = 0;

            for (int i = 0; i < round; i++)
            {
                switch (replayResult.RoundResults[i])
                {
                    case BattleWinState.Win:
                        battleResult.RoundsWins++;
                        break;
                    case BattleWinState.Lose:
                        battleResult.RoundsLost++;
                        break;
                    case BattleWinState.Draw:
                        battleResult.RoundsDraw++;
                        break;
                }
            }
        }
    }
}
