/*
 * Abstract base for error trackers. Initialize stores the user data for subclasses and ignores the
 * settings; each subclass implements Log to receive a message, stack trace and log type.
 */
using UnityEngine;

namespace TaltaTix.ErrorTracker
{
    public abstract class ErrorTrackerBase
    {
        protected ErrorTrackerUser errorTrackerUserData;

        public virtual void Initialize(ErrorTrackerSettings errorTrackerSettings, ErrorTrackerUser userData)
        {
            this.errorTrackerUserData = userData;
        }

        public abstract void Log(string message, string stackTrace, LogType type);
    }
}
