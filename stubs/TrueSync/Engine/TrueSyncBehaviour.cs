// Replacement for Photon TrueSync's TrueSyncBehaviour: a MonoBehaviour that TrueSyncManager drives at the
// locked time step (OnSyncedStart once, then OnSyncedInput on the local player's side and OnSyncedUpdate
// each tick), owned by the player whose input Get* reads.
using UnityEngine;

namespace TrueSync
{
    public class TrueSyncBehaviour : MonoBehaviour
    {
        public TSPlayerInfo owner { get; internal set; }

        public virtual void OnSyncedStart()
        {
        }

        public virtual void OnSyncedInput()
        {
        }

        public virtual void OnSyncedUpdate()
        {
        }
    }
}
