/*
 * Holds platform, device, OS and build identifiers captured at construction, plus a user ID, game
 * version and an arbitrary extra object that are set later. Trackers read it when they shape each
 * report.
 */
using TaltaTix.Build;
using UnityEngine;

namespace TaltaTix.ErrorTracker
{
    public class ErrorTrackerUser
    {
        public string UserID { get; private set; }

        public string Platform { get; private set; }

        public string DeviceModel { get; private set; }

        public string DeviceFamily { get; private set; }

        public string OperatingSystem { get; private set; }

        public string GameVersion { get; private set; }

        public string BuildNumber { get; private set; }

        public string CommitHash { get; private set; }

        public object Extra { get; private set; }

        /// <summary>
        /// Everything except UserID, GameVersion and Extra is fixed here; those three stay null
        /// until their setters run.
        /// </summary>
        public ErrorTrackerUser()
        {
            Platform = Application.platform.ToString();
            DeviceModel = SystemInfo.deviceModel;
            DeviceFamily = SystemInfo.operatingSystemFamily.ToString();
            OperatingSystem = SystemInfo.operatingSystem;
            BuildNumber = BuildInfo.GetBuildNumber();
            CommitHash = BuildInfo.GetCommitHash();
        }

        public void SetUserID(string userId)
        {
            UserID = userId;
        }

        public void SetGameVersion(string version)
        {
            GameVersion = version;
        }

        /// <summary>
        /// RavenErrorTracker attaches this object as the Extra payload of every event it builds.
        /// </summary>
        public void SetExtraData(object extra)
        {
            Extra = extra;
        }
    }
}
