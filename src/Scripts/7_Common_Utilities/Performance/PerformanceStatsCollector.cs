using UnityEngine;

namespace TaltaTix.Utilities.Performance
{
    /// <summary>
    /// Object that samples a performance value every interval between <see cref="StartCounter"/> and
    /// <see cref="StopCounter"/> and keeps the minimum, maximum and average of the samples.
    /// </summary>
    public abstract class PerformanceStatsCollector<T> : MonoBehaviour where T : PerformanceStatsCollector<T>
    {
        public float Min { get; private set; }
        public float Max { get; private set; }
        public double Average { get; private set; }

        private float interval;
        private float intervalStart;
        private int sampleCount;
        private bool isCounting;

        public static T Create()
        {
            return new GameObject(typeof(T).Name).AddComponent<T>();
        }

        public void StartCounter(float interval)
        {
            this.interval = interval;
            Min = 0f;
            Max = 0f;
            Average = 0d;
            sampleCount = 0;
            isCounting = true;
            intervalStart = Time.unscaledTime;
            OnIntervalStarted();
        }

        public void StopCounter()
        {
            isCounting = false;
        }

        /// <summary>Starts measuring a new interval.</summary>
        protected abstract void OnIntervalStarted();

        /// <summary>Called every frame while counting.</summary>
        protected virtual void OnFrame()
        {
        }

        /// <summary>The value measured over the interval that just ended.</summary>
        protected abstract float TakeSample(float elapsed);

        private void Update()
        {
            if (!isCounting)
            {
                return;
            }

            OnFrame();
            float elapsed = Time.unscaledTime - intervalStart;
            if (elapsed < interval)
            {
                return;
            }

            AddSample(TakeSample(elapsed));
            intervalStart = Time.unscaledTime;
            OnIntervalStarted();
        }

        private void AddSample(float sample)
        {
            Min = sampleCount == 0 ? sample : Mathf.Min(Min, sample);
            Max = sampleCount == 0 ? sample : Mathf.Max(Max, sample);
            Average = (Average * sampleCount + sample) / (sampleCount + 1);
            sampleCount++;
        }
    }
}
