namespace TaltaTix.Utilities.Performance
{
    /// <summary>
    /// Collects the frame rate (frames per real second) over each interval.
    /// </summary>
    public class FPSCollector : PerformanceStatsCollector<FPSCollector>
    {
        private int frames;

        protected override void OnIntervalStarted()
        {
            frames = 0;
        }

        protected override void OnFrame()
        {
            frames++;
        }

        protected override float TakeSample(float elapsed)
        {
            return frames / elapsed;
        }
    }
}
