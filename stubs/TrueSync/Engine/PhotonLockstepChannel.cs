// Part of the TrueSync replacement (Photon TrueSync runs over PUN): the lockstep channel of an online Photon room.
// Each player's driver announces itself until it has heard every other one (a driver made later would miss the
// inputs sent before), then each tick's input goes to the others as an event and theirs come back to the driver.
using System.Collections.Generic;
using System.Linq;

namespace TrueSync
{
    internal class PhotonLockstepChannel : ILockstepChannel
    {
        private const byte InputCode = 199;
        private const byte ReadyCode = 198;

        private readonly HashSet<int> readyPlayers = new HashSet<int>();
        private readonly RaiseEventOptions toOthers = new RaiseEventOptions { Receivers = ReceiverGroup.Others };

        private PhotonLockstepChannel()
        {
            LocalPlayerId = PhotonNetwork.player.ID;
            PlayerIds = PhotonNetwork.playerList.Select(player => player.ID).ToList();
            PhotonNetwork.OnEventCall += OnEvent;
        }

        public int LocalPlayerId { get; }

        public IList<int> PlayerIds { get; }

        // The channel of the room this client plays in online; null offline.
        public static ILockstepChannel Open()
        {
            return PhotonNetwork.offlineMode || PhotonNetwork.room == null ? null : new PhotonLockstepChannel();
        }

        public bool AllPlayersReady()
        {
            if (PlayerIds.All(id => id == LocalPlayerId || readyPlayers.Contains(id)))
            {
                return true;
            }

            PhotonNetwork.RaiseEvent(ReadyCode, null, true, toOthers);
            return false;
        }

        public void SendInput(int tick, byte[] input)
        {
            PhotonNetwork.RaiseEvent(InputCode, new object[] { tick, input }, true, toOthers);
        }

        public void Close()
        {
            PhotonNetwork.OnEventCall -= OnEvent;
        }

        private void OnEvent(byte code, object content, int sender)
        {
            if (code == ReadyCode && readyPlayers.Add(sender))
            {
                // The sender may have started listening after this driver's announcements: it hears this one now.
                PhotonNetwork.RaiseEvent(ReadyCode, null, true, toOthers);
            }
            else if (code == InputCode)
            {
                object[] tickAndInput = (object[])content;
                TrueSyncManager.ReceiveInput(sender, (int)tickAndInput[0], (byte[])tickAndInput[1]);
            }
        }
    }
}
