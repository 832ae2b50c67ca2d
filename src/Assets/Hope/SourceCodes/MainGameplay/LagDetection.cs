/*
 * Watches for lag by comparing fixed update ticks with network updates over windows of about five
 * seconds. It proposes a sync window from that ratio, while CalculateSyncWindow maps a round trip
 * time to a window. The first 100 network updates are ignored before counting starts.
 * NetworkUpdate and FixedUpdate must both be called each tick for the ratio to mean anything.
 */
using System;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay
{
    public class LagDetection
    {
        private const int frameTimeWindow = 5;
        private const int skipInitialNetworkFrames = 100;
        public int TargetSyncWindow { get; private set; }

        private const int minSyncWindow = 10;
        private const int maxSyncWindow = 30;

        //Red network to orange
        private const int thresholdRTMin = 180;

        //red network 
        private const int thresholdRTMax = 300;


        bool initialized = false;

        int currentWindow;
        int fixedFramesCounter;
        int networkFramesCounter;


        public LagDetection()
        {
            TrueSyncManager trueSyncManager = UnityEngine.Object.FindObjectOfType<TrueSyncManager>();
            // The starting window comes from the scene's TrueSyncManager. It stays fixed and
            // scales every later estimate.
            currentWindow = trueSyncManager.customConfig.syncWindow;

            //Let the authorative decides the target sync window
            TargetSyncWindow = -1;
        }

        /// <summary>
        /// Below 180 the result is 10. From 180 to 300 it rises linearly from 10 to 30, and above
        /// 300 it stays at 30. For example, rt 240 gives progress 60/120 = 0.5, so 10 + 0.5 × 20 =
        /// 20.
        /// </summary>
        public static int CalculateSyncWindow(int rt)
        {
            if (rt < thresholdRTMin)
            {
                return minSyncWindow;
            }

            //Supress to threshold
            rt = Mathf.Clamp(rt, thresholdRTMin, thresholdRTMax);

            //calculate using linear
            float progress = (rt - thresholdRTMin) / (float)(thresholdRTMax - thresholdRTMin);
            var dynamicWindow = (int)(minSyncWindow + (progress * (maxSyncWindow - minSyncWindow)));

            return dynamicWindow;
        }

        public static int GetDefaultSyncWindow()
        {
            return minSyncWindow;
        }

        public void NetworkUpdate()
        {
            networkFramesCounter++;
        }

        public void FixedUpdate()
        {
            if (!initialized)
            {
                // Counting starts only after more than 100 network updates. Both counters are
                // zeroed so the warm-up period does not skew the first window.
                if(networkFramesCounter > skipInitialNetworkFrames)
                {
                    initialized = true;
                    networkFramesCounter = 0;
                    fixedFramesCounter = 0;
                }
                return;
            }

            fixedFramesCounter++;

            // The window closes once the fixed frames pass five seconds. With a fixedDeltaTime of
            // 0.02 that takes 251 frames.
            if (fixedFramesCounter * Time.fixedDeltaTime > frameTimeWindow)
            {
                int framesWithoutPackets = fixedFramesCounter - networkFramesCounter;

                // Calculating percentage of lost packets
                float lossRate = (float)framesWithoutPackets / (float)fixedFramesCounter;

                //Estimating quality of connection
                float updatedWindow = ((float)fixedFramesCounter / networkFramesCounter * currentWindow);

                // With 251 fixed frames, 200 network updates and a starting window of 10, the
                // result is 251 / 200 × 10 = 12.55, truncated to 12. The cap is 30.
                TargetSyncWindow = (int)Mathf.Min(updatedWindow, 30);

                fixedFramesCounter = 0;
                networkFramesCounter = 0;
            }
        }
    }
}
