/*
 * Records tutorial progress, namely a checkpoint started, a checkpoint passed, the tutorial ended
 * and the first free battle, by sending named events to the AnalyticsManager singleton. Checkpoint
 * events send the enum Value of the set and checkpoint, and the other two events carry no
 * parameters.
 */
using System.Collections.Generic;
using TaltaTix.Analytics;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Analytics.Modules
{
    public class HopeAnalyticsTutorial : BaseHopeAnalyticsModule
    {
        public HopeAnalyticsTutorial ()
		{
		}

        /// <summary>
        /// Reads the set's CurrentCheckpoint when the event is built, unlike LogCheckpointPassed,
        /// which is given the checkpoint explicitly.
        /// </summary>
        public void LogCheckPointStarted(TutorialSet set)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "tutorialSet", set.Set.Value },
                    { "tutorialCheckpoint", set.CurrentCheckpoint.Value }
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("tutorialCheckpointStarted", parameters);
            });
        }

        public void LogCheckpointPassed(TutorialSetType set, TutorialCheckpoint checkpoint)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "tutorialSet", set.Value },
                    { "tutorialCheckpoint", checkpoint.Value }
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("tutorialCheckpointPassed", parameters);
            });
        }

        public void LogTutorialEnded()
        {
            SafeInvoke.Invoke(() =>
            {
                // Passes null rather than an empty dictionary, because this event carries no
                // parameters.
                Singleton<AnalyticsManager>.Instance.LogEvent("tutorialEnded", null);
            });
        }

        public void LogFirstFreeBattleStart()
        {
            SafeInvoke.Invoke(() =>
            {
                Singleton<AnalyticsManager>.Instance.LogEvent("firstFreeBattleStarted", null);
            });
        }
    }
}
