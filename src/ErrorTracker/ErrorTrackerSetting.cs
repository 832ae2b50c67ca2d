/*
 * Inspector-editable asset that groups error-tracker configuration: a Raven section whose DSN
 * string is handed to the Raven client, a mail section holding an address, and a flag that chooses
 * how reports are sent.
 */
using UnityEngine;

namespace TaltaTix.ErrorTracker
{
    [CreateAssetMenu(menuName = "TaltaTix/Generics/Error Tracker Settings")]
    public class ErrorTrackerSettings : ScriptableObject
    {
        [SerializeField] RavenErrorTrackerSettings ravenSettings = null;
        [SerializeField] MailBasedErrorTrackerSettings mailBasedSettings = null;
        /// <summary>
        /// When true, RavenErrorTracker queues each capture on the thread pool instead of sending
        /// it on the thread that logged.
        /// </summary>
        [SerializeField] bool asyncReporting = false;

        public RavenErrorTrackerSettings RavenSettings { get { return ravenSettings; } }
        public MailBasedErrorTrackerSettings MailBasedSettings { get { return mailBasedSettings; } }
        public bool AsyncReporting { get { return asyncReporting; } }
    }

    [System.Serializable]
    public class RavenErrorTrackerSettings
    {
        [SerializeField] string dns = null;

        public string DSN { get { return dns; } }
    }

    [System.Serializable]
    public class MailBasedErrorTrackerSettings
    {
        [SerializeField] string mailAddress = null;

        public string MailAddress { get { return mailAddress; } }
    }
}
