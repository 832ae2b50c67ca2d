// Collects the Photon connection's round trip time (milliseconds) over each interval of a battle.
using TaltaTix.Utilities.Performance;

namespace TaltaTix.Hope.MainGameplay.Manager
{
    /// <summary>
    /// Each sample is the mean round trip time over the frames counted in an interval.
    /// </summary>
    public class PhotonRTCollector : PerformanceStatsCollector<PhotonRTCollector>
    {
        private int frames;
        private long roundTripTotal;

        protected override void OnIntervalStarted()
        {
            frames = 0;
            roundTripTotal = 0;
        }

        protected override void OnFrame()
        {
            frames++;
            // The total is kept as a long so that a long interval of millisecond values cannot
            // overflow it.
            roundTripTotal += PhotonNetwork.networkingPeer.RoundTripTime;
        }

        protected override float TakeSample(float elapsed)
        {
            // For example, 60 frames summing to 4800 ms give 80. With no frame counted, the
            // current round trip time is returned instead.
            return frames == 0 ? PhotonNetwork.networkingPeer.RoundTripTime : (float)roundTripTotal / frames;
        }
    }
}
