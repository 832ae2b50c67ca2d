/*
 * Shows a countdown to a given time with a title above it. Update drives the countdown every
 * frame, and each tick writes the remaining time to the text. When the countdown ends, the
 * callback passed to Setup runs.
 */
using System;
using TaltaTix.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;

namespace TaltaTix.Hope.UI.Clans.Tournament.Overview
{
    public class TournamentOverviewStartedPending : MonoBehaviour
    {
        [SerializeField]
        [NotNull]
        private Text tournamentTimerText;
        [SerializeField]
        [NotNull]
        private Text titleText;

        private CountdownTimer tournamentStartTimer;

        /// <summary>
        /// Each call creates a fresh timer and resets the title to the default "starts in" text.
        /// Callers that want another title must set it after this call.
        /// </summary>
        public void Setup(DateTime tournamentStartTime, Action timerFinishCallback)
        {
            tournamentStartTimer = new CountdownTimer();
            tournamentStartTimer.StartCountdown(tournamentStartTime);
            tournamentStartTimer.TimeUpdated += SetTimeText;
            tournamentStartTimer.TimerFinished += timerFinishCallback;
            SetTitleText("tournament/overview-pending/start-in".Get());
        }

        /// <summary>
        /// This assumes Setup has already created the timer.
        /// </summary>
        private void Update()
        {
            tournamentStartTimer.UpdateTimer();
        }

        public void SetTitleText(string title)
        {
            titleText.text = title;
        }

        public void SetTimeText(TimeSpan time)
        {
            // The time is formatted from an automatically chosen largest unit down to seconds.
            var timeText = TimeFormat.Format(time, TimeFormat.Component.Auto, TimeFormat.Component.Second);
            tournamentTimerText.text = timeText;
        }
    }
}
