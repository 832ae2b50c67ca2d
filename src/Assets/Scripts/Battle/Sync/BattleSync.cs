/*
 * Synchronizes the two battle clients over Photon events: the master client generates and shares
 * random seeds, and both sides use an acknowledgement handshake as a barrier. Seed and
 * acknowledgement events are room-cached, so a client joining the room later still receives them.
 * Acknowledge marks the local side, the event handler marks the remote side, and the returned
 * YieldTrigger finishes once both are marked. Reset clears the handshake and seed state, and
 * OnDestroy detaches the static Photon event handler.
 */
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class BattleSync
    {
        public PhotonPeer PhotonPeer { get; private set; }
        public bool HasSeed { get; private set; }

        private const byte EVENT_CODE_SEED = 123;
        private const byte EVENT_ACKNOWLEDGEMENT = 125;  // Should NOT collide with other event codes!
        private readonly RaiseEventOptions raiseEventOptions;
        private readonly GameObject parentObject;

        private const int localId = 0;
        private const int remoteId = 1;

        private readonly YieldTrigger ackTrigger;
        /// <summary>
        /// Indexed by localId and remoteId; both flags are cleared again as soon as both are set.
        /// </summary>
        private readonly bool[] ackStatus = new bool[2];
        /// <summary>
        /// Holds the last non-null payload from either side and becomes the payload of the
        /// completed trigger.
        /// </summary>
        private object ackData;

        public BattleSync(PhotonPeer peer)
        {
            PhotonNetwork.OnEventCall += PhotonEventHandler;
            
            raiseEventOptions = new RaiseEventOptions { CachingOption = EventCaching.AddToRoomCache };

           
            ackTrigger = new YieldTrigger();

            PhotonPeer = peer;
        }

        public void Reset()
        {
            ackStatus[localId] = false;
            ackStatus[remoteId] = false;
            ackTrigger.Reset();
            
            HasSeed = false;
        }

        public void OnDestroy()
        {
            PhotonNetwork.OnEventCall -= PhotonEventHandler;
        }

        public void GenerateRandomSeed()
        {
            if (PhotonPeer.IsMaster)
            {
                // Seeding from the clock's ticks gives a different seed set per match; the cast to
                // int keeps only the low bits.
                Random.InitState((int)System.DateTime.Now.Ticks);
                int gameplaySeed = Random.Range(0, int.MaxValue);
                int localSeed = Random.Range(0, int.MaxValue);
                int remoteSeed = Random.Range(0, int.MaxValue);
                // The master applies the seeds directly rather than through its own event handler.
                SetSeeds(gameplaySeed, localSeed, remoteSeed);
                PhotonNetwork.RaiseEvent(EVENT_CODE_SEED, new[] { gameplaySeed, localSeed, remoteSeed }, true, raiseEventOptions);
            }
        }

        public YieldTrigger Acknowledge(object payload = null)
        {
            ackTrigger.Reset();
            
            Debug.Assert(!ackStatus[localId], "Acknowledge in progress!");
            PhotonNetwork.RaiseEvent(EVENT_ACKNOWLEDGEMENT, payload, true, raiseEventOptions);
            OnAcknowledged(localId, payload);

            // Offline there is no second client, so the remote side is marked at once and the
            // trigger completes immediately.
            if (PhotonPeer.OfflineMode)
            {
                OnAcknowledged(remoteId, payload);
            }
            return ackTrigger;
        }

        private void OnAcknowledged(int id, object payload)
        {
            Debug.Assert(id == localId || id == remoteId, "Invalid ack id!");
            Debug.Assert(!ackStatus[id], "Ack status already set!");
            ackStatus[id] = true;

            if (payload != null)
            {
                ackData = payload;
            }

            if (ackStatus[localId] && ackStatus[remoteId])
            {
                ackStatus[localId] = false;
                ackStatus[remoteId] = false;
                ackTrigger.FinishWithPayload(ackData);
            }
        }

        private void PhotonEventHandler(byte eventCode, object content, int senderId)
        {
            switch (eventCode)
            {
                case EVENT_CODE_SEED:
                    int[] seeds = (int[]) content;
                    // The receiver takes the sender's remote seed as its local seed and the
                    // sender's local seed as its remote seed, so each player's seed is the same on
                    // both clients.
                    SetSeeds(seeds[0], seeds[2], seeds[1]);
                    break;

                case EVENT_ACKNOWLEDGEMENT:
                    OnAcknowledged(remoteId, content);
                    break;
            }
        }

        private void SetSeeds(int gameplaySeed, int localSeed, int remoteSeed)
        {
            MonoSingleton<MainGameplayManager>.Instance.SetSeed(gameplaySeed, localSeed, remoteSeed);

            HasSeed = true;
        }
    }
}
