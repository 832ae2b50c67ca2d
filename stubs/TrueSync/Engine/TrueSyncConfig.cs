// Replacement for Photon TrueSync's TrueSyncConfig: the lockstep settings (input delay in ticks and tick length).
using System;

namespace TrueSync
{
    [Serializable]
    public class TrueSyncConfig
    {
        public int syncWindow = 10;
        public FP lockedTimeStep = FP.One / 50;
    }
}
