// Seam of the TrueSync replacement (no Photon reference here): who plays, and how each tick's input travels
// between machines. The network side implements it (e.g. over PhotonNetwork.RaiseEvent) and hands what it
// receives to TrueSyncManager.ReceiveInput. Without a channel the driver runs on one machine.
using System.Collections.Generic;

namespace TrueSync
{
    public interface ILockstepChannel
    {
        int LocalPlayerId { get; }

        IList<int> PlayerIds { get; }

        void SendInput(int tick, byte[] input);
    }
}
