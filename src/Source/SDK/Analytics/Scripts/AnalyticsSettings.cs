/*
 * Holds the analytics configuration as a Unity asset created from the editor menu: AppsFlyer keys
 * and app IDs, DeltaDNA startup switches, and the target environment. Each serialized field is
 * exposed only through a read-only property, so values change only by editing the asset.
 * DeltaDNAAnalytics reads DeltaDNASettings when it is initialized and AnalyticsEnvironment when it
 * starts the SDK.
 */
using UnityEngine;

namespace TaltaTix.Analytics
{
    [CreateAssetMenu(menuName = "TaltaTix/Generics/AnalyticsSettings")]
    public class AnalyticsSettings : ScriptableObject
    {
        [SerializeField]
        AppsFlyerSettings appsFlyerSettings = default;
        public AppsFlyerSettings AppsFlyerSettings => appsFlyerSettings;


        [SerializeField]
        DeltaDNASettings deltaDNASettings;
        public DeltaDNASettings DeltaDNASettings => deltaDNASettings;

        [SerializeField]
        AnalyticsEnvironment analyticsEnvironment;
        /// <summary>
        /// When DeltaDNA starts, Development maps to environment key 0 and Production to key 1.
        /// </summary>
        public AnalyticsEnvironment AnalyticsEnvironment => analyticsEnvironment;
    }

    [System.Serializable]
    public class DeltaDNASettings
    {
        [SerializeField]
        bool autoNewPlayer;
        /// <summary>
        /// Copied into the DeltaDNA SDK's OnFirstRunSendNewPlayerEvent setting during Initialize.
        /// </summary>
        public bool AutoNewPlayer => autoNewPlayer;

        [SerializeField]
        bool useServerTime;
        /// <summary>
        /// When true, DeltaDNAAnalytics gives the SDK a timestamp function that reads the backend's
        /// server time.
        /// </summary>
        public bool UseServerTime => useServerTime;
    }

    [System.Serializable]
    public class AppsFlyerSettings
    {
        [Tooltip("Key of AppsFlyer ( Integration > Api Access > Your API Key eg. 00000000-0000-0000-0000-000000000000 )")]
        [SerializeField]
        string appsFlyerKey;
        public string AppsFlyerKey => appsFlyerKey;

        [Tooltip("Key of AppsFlyer ( eg. 1053012308 from https://itunes.apple.com/us/app/clash-royale/id1053012308 )")]
        [SerializeField]
        string iOSAppID;
        public string IOSAppID => iOSAppID;

        [Tooltip("Key of AppsFlyer ( eg. com.taltatix.generic )")]
        [SerializeField]
        string androidAppID;
        public string AndroidAppID => androidAppID;

        [Tooltip("Key of AppsFlyer ( Configuration > App Settings > Dev Key eg. YOUR_DEV_KEY )")]
        [SerializeField]
        string devKey;
        public string DevKey => devKey;
    }
}
