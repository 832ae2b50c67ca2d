/*
 * Holds replay data for a round: each player's input record keyed by player ID in sorted order,
 * plus the seeds and network frame time needed to replay it. Players are added with
 * CreatePlayerReplayData. RoundCleanUp clears every player's inputs while keeping the players, and
 * CleanUp drops all players. The creation, round cleanup and setter methods assert that replay is
 * not disabled in ReplayManager.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using UnityEngine;

using TaltaTix.Backend;
using TrueSync;
using TaltaTix.Hope.MainGameplay.Model;

namespace TaltaTix.Hope.Battle
{
    public class RoundReplayData : RequestParameter
    {
        [JsonProperty]
        private SortedDictionary<string, PlayerReplayData> replayData;

        public RoundReplayData()
        {
            CleanUp();
        }

        [JsonProperty]
        public FP NetworkFrameTime { get; private set; }

        [JsonProperty]
        public int GameplaySeed { get; private set; }

        [JsonProperty]
        public int LocalSeed { get; private set; }

        [JsonProperty]
        public int RemoteSeed { get; private set; }

        public PlayerReplayData CreatePlayerReplayData(PlayerBattleData playerBattleData)
        {
            Debug.Assert(!ReplayManager.Instance.IsDisabled, "Create player's replay data while replay is disabled");
            Debug.Assert(!replayData.ContainsKey(playerBattleData.Player.PlayerId), "Replay data shouldn't contains this player at the beginning of match");

            var newPlayerReplay = new PlayerReplayData(playerBattleData);
            // Indexer assignment replaces any existing entry for this ID, even when the assertion
            // above fails.
            replayData[playerBattleData.Player.PlayerId] = newPlayerReplay;

            return newPlayerReplay;
        }

        public PlayerReplayData GetPlayerReplayData(string playerID)
        {
            // An unknown ID gets an empty record with no Player attached, so this never returns
            // null.
            if (!replayData.ContainsKey(playerID))
            {
                replayData.Add(playerID, new PlayerReplayData());
            }

            return replayData[playerID];
        }

        public IEnumerable<KeyValuePair<string, PlayerReplayData>> GetAllPlayersReplayData()
        {
            // Returns the live dictionary, so iteration is in player-ID order and reflects later
            // changes.
            return replayData;
        }

        public void CleanUp()
        {
            replayData = new SortedDictionary<string, PlayerReplayData>();
        }

        public void RoundCleanUp()
        {
            Debug.Assert(!ReplayManager.Instance.IsDisabled);
            foreach (var item in replayData)
            {
                item.Value.CleanUp();
            }
        }

        public void SetSeed(int gameplaySeed, int masterDeckSeed, int slaveDeckSeed)
        {
            Debug.Assert(!ReplayManager.Instance.IsDisabled);
            this.GameplaySeed = gameplaySeed;
            // The master deck seed is stored as LocalSeed and the slave deck seed as RemoteSeed.
            this.LocalSeed = masterDeckSeed;
            this.RemoteSeed = slaveDeckSeed;
        }

        public void SetNetworkFrameTime(FP timeStep)
        {
            Debug.Assert(!ReplayManager.Instance.IsDisabled);
            this.NetworkFrameTime = timeStep;
        }
    }
}
