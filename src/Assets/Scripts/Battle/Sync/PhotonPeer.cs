/*
 * Wraps PUN's connection and two-player room handling and turns Photon callbacks into plain
 * events. Once AutoConnect is called, Update connects whenever Photon is disconnected and the
 * retry timer has run out; a connect attempt parks the timer at float.MaxValue, and the failure
 * and disconnect callbacks rearm it with a one-second delay. Rooms are joined or created by id,
 * and joining a room that already holds its full count raises OpponentConnected as well as
 * PlayerConnected.
 */
using System;
using Photon;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using ListExtension = TaltaTix.Utilities.ListExtension;

namespace TaltaTix.Hope.Battle
{
    public class PhotonPeer : PunBehaviour
    {
        private const float autoconnectDelay = 1f;
        private const int maxPlayers = 2;

        /// <summary>
        /// Seconds until the next connect attempt; Update counts it down whether or not autoconnect
        /// is on.
        /// </summary>
        private float autoconnectTimeout;

        private bool autoconnect;

        public event Action PhotonConnected;
        public event Action PhotonConnectionTimeout;
        public event Action PlayerConnected;
        public event Action PlayerDisconnected;
        public event Action OpponentConnected;
        public event Action OpponentDisconnected;
        public string Region => PhotonNetwork.networkingPeer.CloudRegion.ToString();
        public bool IsConnected => PhotonNetwork.connectedAndReady;
        public bool IsMaster => PhotonNetwork.isMasterClient;
        public bool OfflineMode => PhotonNetwork.offlineMode;

        private void Awake()
        {
            autoconnect = false;
            autoconnectTimeout = 0f;
        }

        void OnDestroy()
        {
            Disconnect();
        }

        public void SetOfflineMode()
        {
            PhotonNetwork.offlineMode = true;
        }

        public void SetOnlineMode()
        {
            PhotonNetwork.offlineMode = false;
        }

        public void AutoConnect()
        {
            autoconnect = true;
            // Zero lets the first Update attempt a connection right away, since 0 minus deltaTime
            // is negative.
            autoconnectTimeout = 0f;
            if (IsConnected)
            {
                // Already connected, so listeners get PhotonConnected now instead of waiting for a
                // connection callback.
                PhotonConnected?.Invoke();
            }
        }

        private void Update()
        {
            autoconnectTimeout -= Time.deltaTime;

            if (autoconnect && !PhotonNetwork.connected && autoconnectTimeout < 0f)
            {
                Connect();
                // Parked at float.MaxValue so no further attempt starts while this one is pending;
                // a failure callback sets the one-second retry delay.
                autoconnectTimeout = float.MaxValue;
            }
        }

        private void Connect()
        {
            PhotonNetwork.AuthValues = new AuthenticationValues(PlayerManagement.CurrentPlayer.Profile.PlayerId);
            PhotonNetwork.ConnectUsingSettings("1");
            // The background timeout comes from the game config's BattleTimeout value.
            PhotonNetwork.BackgroundTimeout = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.BattleTimeout;
        }

        public void Disconnect()
        {
            // Cleared before disconnecting so Update does not reconnect straight away.
            autoconnect = false;
            PhotonNetwork.Disconnect();
        }

        public void JoinOrCreateRoom(string roomId)
        {
            // Hidden room capped at maxPlayers; PlayerTtl 0 drops a leaving player at once, and
            // EmptyRoomTtl keeps an empty room alive for 5000 ms so it can still be joined by id
            // during that time.
            var roomOptions = new RoomOptions()
            {
                IsVisible = false,
                MaxPlayers = maxPlayers,
                PlayerTtl = 0,
                EmptyRoomTtl = 5000
            };
            PhotonNetwork.JoinOrCreateRoom(roomId, roomOptions, TypedLobby.Default);
        }

        public void LeaveRoom()
        {
            if (PhotonNetwork.room != null)
            {
                PhotonNetwork.LeaveRoom(true);
            }
        }

        #region Photon callbacks

        public override void OnConnectionFail(DisconnectCause cause)
        {
            // A lost connection schedules a reconnect after autoconnectDelay while autoconnect is
            // on.
            autoconnectTimeout = autoconnectDelay;
        }

        public override void OnConnectedToMaster()
        {
            PhotonConnected?.Invoke();
        }

        public override void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            autoconnectTimeout = autoconnectDelay;
            PhotonConnectionTimeout?.Invoke();
        }

        public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
            Debug.AssertFormat(false, "Photon CreateRoom error: {0}",  ListExtension.GetPrettyString(codeAndMsg));
        }

        public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            Debug.AssertFormat(false, "Photon JoinRoom error: {0}", ListExtension.GetPrettyString(codeAndMsg));
        }

        public override void OnJoinedRoom()
        {
            PlayerConnected?.Invoke();
            // A room that is full on join means the opponent was already in it.
            if (IsRoomFull())
            {
                OpponentConnected?.Invoke();
            }
        }

        public bool IsRoomFull()
        {
            // An offline room holds only the local player, so one player counts as full; with no
            // room the null-conditional comparison yields false.
            return OfflineMode ? PhotonNetwork.room?.PlayerCount == 1 : PhotonNetwork.room?.PlayerCount == 2;
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            // Any other player leaving the room counts as the opponent disconnecting.
            OpponentDisconnected?.Invoke();
        }

        public override void OnLeftRoom()
        {
            PlayerDisconnected?.Invoke();
        }

        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
        }

        public override void OnDisconnectedFromPhoton()
        {
            // Rearms the retry delay so Update reconnects after a second while autoconnect is on.
            autoconnectTimeout = autoconnectDelay;
            PlayerDisconnected?.Invoke();
        }
        #endregion
    }
}
