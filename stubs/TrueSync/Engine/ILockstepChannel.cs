// Seam of the TrueSync replacement: who plays, and how each tick's input travels between machines. The network
// side implements it (PhotonLockstepChannel, over PhotonNetwork.RaiseEvent) and hands what it receives to
// TrueSyncManager.ReceiveInput. Without a channel the driver runs on one machine.
using System.Collections.Generic;

namespace TrueSync
{
    public interface ILockstepChannel
    {
        int LocalPlayerId { get; }

        IList<int> PlayerIds { get; }

        // True once every player's driver listens; until then the channel keeps announcing this one.
        bool AllPlayersReady();

        void SendInput(int tick, byte[] input);

        void Close();
    }
}
