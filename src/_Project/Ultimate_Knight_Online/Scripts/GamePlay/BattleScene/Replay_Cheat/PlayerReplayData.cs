/*
 * Records one player's card input per network frame for replay, keyed and ordered by frame number,
 * along with the player's battle data and master-client flag.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using UnityEngine;

using TaltaTix.Hope.MainGameplay.Model;

namespace TaltaTix.Hope.Battle
{
    [Serializable]
    public class PlayerReplayData
    {
        [JsonProperty]
        private SortedDictionary<int, string> networkFrameToInput;

        public PlayerReplayData()
        {
            networkFrameToInput = new SortedDictionary<int, string>();
        }

        public PlayerReplayData(PlayerBattleData player)
        {
            Player = player;
            networkFrameToInput = new SortedDictionary<int, string>();
        }

        [JsonProperty]
        public PlayerBattleData Player { get; private set; }

        [JsonProperty]
        public bool IsMasterClient { get; private set; }

        public void SetInputAtFrame(int currentNetworkFrame, string currentCardID)
        {
            // Empty card IDs are not recorded, so frames with no input stay absent.
            if (currentCardID == string.Empty)
                return;

            // The first input at a frame wins; a second input for the same frame is dropped with
            // an assertion log.
            if (!networkFrameToInput.ContainsKey(currentNetworkFrame))
            {
                networkFrameToInput.Add(currentNetworkFrame, currentCardID);
            }
            else
            {
                Debug.LogAssertion("Recording multiple input to same frame shouldn't happen");
            }
        }

        public string GetInputAtFrame(int networkFrame)
        {
            // A missing frame returns an empty string, matching the empty ID that SetInputAtFrame
            // skips.
            return networkFrameToInput.ContainsKey(networkFrame) ? networkFrameToInput[networkFrame] : string.Empty;
        }

        public void CleanUp()
        {
            // Swaps in a new dictionary, dropping all recorded inputs while keeping Player and
            // IsMasterClient.
            networkFrameToInput = new SortedDictionary<int, string>();
        }

        public void SetIsMasterClient(bool isMasterClient)
        {
            IsMasterClient = isMasterClient;
        }
    }
}
