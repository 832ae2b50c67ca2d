using System;
using TaltaTix.Backend;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.UI
{
    /// <summary>
    /// Counts whole seconds on unscaled time, so pausing or time scale does not slow it. It only
    /// advances when UpdateTimer is called.
    /// </summary>
    public class CountdownTimer
    {
        public event Action<TimeSpan> TimeUpdated;
        public event Action TimerFinished;

        private float remainingTime;
        private float countdownEndTime;
        private bool runTimer;

        /// <summary>
        /// Start countdown timer until the specific endTime
        /// </summary>
        /// <param name="endTime">The targeted End Time</param>
        public void StartCountdown(DateTime endTime)
        {
            // Compute timespan from endTime
            long serverTime = BackendService.Instance.ServerTime;
            DateTime currentTime = TimeManager.ConvertTimestampToDateTime(serverTime);
            // An endTime already passed gives a negative span, which finishes on the next update.
            TimeSpan timeSpan = endTime - currentTime;

            StartCountdown(timeSpan);
        }

        /// <summary>
        /// Start countdown timer for the specific countdownTime
        /// </summary>
        /// <param name="countdownTime">The countdown timespan</param>
        public void StartCountdown(TimeSpan countdownTime)
        {
            // Round up time to nearest second for countdown
            countdownEndTime = Mathf.Ceil(Time.unscaledTime + (float)countdownTime.TotalSeconds);
            // MaxValue guarantees the first UpdateTimer call differs by at least a second and
            // fires at once. For example, starting at 10.3 with 5s ends at 16.
            remainingTime = float.MaxValue;

            runTimer = true;
        }

        /// <summary>
        /// Stop the countdown timer
        /// </summary>
        public void Stop()
        {
            runTimer = false;
        }

        /// <summary>
        /// Needs to be executed on an Update() method - Updates the countdown timer
        /// </summary>
        public void UpdateTimer()
        {
            float unscaledTime = Time.unscaledTime;
            float newTimeDiff = countdownEndTime - unscaledTime;

            // Events fire only when the rounded-up remaining time moves a whole second. For
            // example, at 5 the next event comes once the difference reaches 4.
            if (runTimer && Mathf.Abs(newTimeDiff - remainingTime) >= 1f)
            {
                remainingTime = Mathf.Ceil(newTimeDiff);

                if (remainingTime <= 0)
                {
                    // Stopping before invoking lets a TimerFinished handler restart the countdown.
                    Stop();
                    TimerFinished.InvokeIfNotNull();
                }
                else
                {
                    TimeUpdated.InvokeIfNotNull(TimeSpan.FromSeconds(remainingTime));
                }
            }
        }
    }
}
