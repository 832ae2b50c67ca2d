/*
 * Measures download throughput once per second from total-progress events and turns it into a
 * remaining-time estimate. OnTotalProgressChanged adds each progress delta into bytesPerSec, and
 * the DownloadEstimateTime coroutine samples and resets that counter every second while the
 * manager reports a download in progress. Once ten samples are held, their average feeds an
 * exponential moving average. The remaining bytes divided by that average are raised through
 * EstimatedDownloadTimeUpdate in whole seconds. Init must run before the coroutine starts, because
 * it creates the sample buffer and subscribes to the manager.
 */
using System;
using System.Collections;
using System.Linq;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.AssetBundle
{
    public class AssetDownloadEstimatedTimeHelper
    {
        private const int sampleRequiredCount = 10;
        private const long minAverageSpeed = 1; // in byte

        /// <summary>
        /// Bytes received since the last one-second sample; the progress handler adds to it and the
        /// coroutine resets it to zero.
        /// </summary>
        private long bytesPerSec;
        private RingBuffer<long> bytesPerSecSample;
        /// <summary>
        /// Weight of the newest reading in the moving average; at 0.005 a new reading moves the
        /// estimate by half a percent of the difference.
        /// </summary>
        private float estimateTimeSmoothingFactor = 0.005f;
        private long previousDownloadedBytes;

        private TAAssetBundleManager manager;

        public long AverageDownloadSpeed { get; private set; }

        public AssetDownloadEstimatedTimeHelper()
        {
        }

        public event Action<int> EstimatedDownloadTimeUpdate;

        public void Init(TAAssetBundleManager manager)
        {
            bytesPerSec = 0;
            previousDownloadedBytes = 0;
            AverageDownloadSpeed = 0;
            bytesPerSecSample = new RingBuffer<long>(sampleRequiredCount);

            this.manager = manager;

            manager.TotalDownloadProgressChanged += OnTotalProgressChanged;
        }

        public void SetSmoothingFactor(float value)
        {
            estimateTimeSmoothingFactor = value;
        }

        public IEnumerator DownloadEstimateTime()
        {
            bool startEstimate = false;
            while (manager.IsDownloadingBundle)
            {
                // Sampling waits for the first nonzero progress and then one more second, so the
                // first sample covers a full second of transfer.
                if (!startEstimate)
                    if (bytesPerSec > 0)
                    {
                        yield return new WaitForSeconds(1);
                        startEstimate = true;
                    }
                    else
                    {
                        yield return null;
                    }
                else
                {
                    // A negative count occurs when reported progress falls below the previous
                    // total; it is counted as zero.
                    if (bytesPerSec < 0) bytesPerSec = 0;
                    Debug.Log($"Bytes per sec sample collect : {bytesPerSec}");
                    bytesPerSecSample.Add(bytesPerSec);
                    // No estimate is raised until the buffer reports ten samples, roughly ten
                    // seconds after sampling begins.
                    if (bytesPerSecSample.Count == sampleRequiredCount)
                    {
                        var averageBytesDownloaded = bytesPerSecSample.Average();
                        Debug.Log($"Bytes per sec average : {averageBytesDownloaded}");
                        EstimateDownloadTime((long) averageBytesDownloaded);
                    }

                    bytesPerSec = 0;
                    yield return new WaitForSeconds(1);
                }
            }

            yield return null;
        }

        private void OnTotalProgressChanged(long progress, long totalBytes)
        {
            // Progress arrives as a running total, so only the delta since the previous call is
            // added; totals of 500 then 1,700 add 500 and then 1,200.
            var downloadedBytes = progress - previousDownloadedBytes;
            bytesPerSec += downloadedBytes;
            previousDownloadedBytes = progress;
        }

        /// <summary>
        /// The first estimate seeds the average directly and later ones blend into it: with factor
        /// 0.005, average 1,000 and a new reading of 2,000 give 0.005*2000 + 0.995*1000 = 1,005
        /// bytes per second.
        /// </summary>
        private void EstimateDownloadTime(long byteDownloadedPerSec)
        {
            // Exponential moving average
            // The reason we need this calculation is to prevent significant increase or decrease in downloaded bytes per second.
            if (AverageDownloadSpeed == 0)
                AverageDownloadSpeed = byteDownloadedPerSec;
            else
            {
                var numerator = estimateTimeSmoothingFactor * byteDownloadedPerSec +
                                (1 - estimateTimeSmoothingFactor) * AverageDownloadSpeed;
                AverageDownloadSpeed = (long) numerator;
            }

            var totalByte = manager.SizeManager.TotalAssetBundleSize;
            var remainingBytes = totalByte - previousDownloadedBytes;
            // Remaining bytes use the last reported total, and the clamp keeps the divisor at no
            // less than minAverageSpeed; a total of 10,000,000 with 4,000,000 downloaded and an
            // average of 1,005 gives about 5,970 seconds, truncated to int when raised.
            var estimateTimeInSec = remainingBytes / Mathf.Clamp(AverageDownloadSpeed, minAverageSpeed, AverageDownloadSpeed);
            
            Debug.Log($"Average bytes : {AverageDownloadSpeed} Average second : {estimateTimeInSec}");

            EstimatedDownloadTimeUpdate.InvokeIfNotNull((int)estimateTimeInSec);
        }
    }
}
