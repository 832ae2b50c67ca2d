/*
 * Sends analytics to the DeltaDNA SDK through its singleton. Initialize stores the settings and
 * applies the new-player and server-time switches. Events become GameEvent objects with one
 * parameter per data entry. The SDK is started by the first SetUserAttribute call with a non-empty
 * user ID, using an XML configuration from Resources and an environment key chosen from the stored
 * settings, so that call must come after Initialize.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DeltaDNA;
using TaltaTix.Backend;
using TaltaTix.Utilities;
using UnityEngine;
using System.Xml.Serialization;

namespace TaltaTix.Analytics
{
    public class DeltaDNAAnalytics : AnalyticsBase
    {
        /// <summary>
        /// DeltaDNA environment keys written into the configuration: 0 for Development and 1 for
        /// Production.
        /// </summary>
        const int devEnvironment = 0;
        const int liveEnvironment = 1;

        AnalyticsSettings settings;

        public override AnalyticsType GetAnalyticsType()
        {
            return AnalyticsType.DeltaDNA;
        }

        public override void Initialize(AnalyticsSettings settings)
        {
            // Null settings leave the SDK options untouched and the settings field unset.
            if (settings == null || settings.DeltaDNASettings == null)
            {
                return;
            }

            this.settings = settings;

            Singleton<DDNA>.Instance.Settings.OnFirstRunSendNewPlayerEvent = settings.DeltaDNASettings.AutoNewPlayer;

            if (settings.DeltaDNASettings.UseServerTime)
            {
                // The SDK's timestamp function is then GetServerTime, which returns the backend's
                // nullable server time.
                Singleton<DDNA>.Instance.SetTimestampFunc(GetServerTime);
            }
        }

        public override void LogAppLaunch()
        {

        }

        public override void LogEvent(string eventName, Dictionary<string, object> eventData)
        {
            var gameEvent = new GameEvent(eventName);

            // Null data sends the event with no parameters.
            if (eventData != null)
            {
                foreach (var eventKeyValuePair in eventData)
                {
                    gameEvent.AddParam(eventKeyValuePair.Key, eventKeyValuePair.Value);
                }
            }

            Singleton<DDNA>.Instance.RecordEvent(gameEvent);
        }

        public override void SetUserAttribute(AnalyticsUserAttribute userAttribute)
        {
            // Null or empty IDs are ignored, so the SDK is never started without a user.
            if (string.IsNullOrEmpty(userAttribute.UserID))
            {
                return;
            }

            // Starts only when the SDK has not started or has no user ID. Once it is running with
            // an ID, a later call with a different ID changes nothing.
            if (!Singleton<DDNA>.Instance.HasStarted || string.IsNullOrEmpty(Singleton<DDNA>.Instance.UserID))
            {
                var config = GetConfig();
                // Any other environment value keeps the environment key loaded from the XML, or
                // the Configuration default.
                switch (settings.AnalyticsEnvironment)
                {
                    case AnalyticsEnvironment.Development:
                        config.environmentKey = devEnvironment;
                        break;
                    case AnalyticsEnvironment.Production:
                        config.environmentKey = liveEnvironment;
                        break;
                }

                Singleton<DDNA>.Instance.StartSDK(config, userAttribute.UserID);
            }
        }

        private Configuration GetConfig()
        {
            // Reads the ddna_configuration text asset from a Resources folder. Without it, a
            // default Configuration is used.
            var ddnaConfigAsset = Resources.Load("ddna_configuration", typeof(TextAsset));
            Configuration result;
            if (ddnaConfigAsset != null)
            {
                using (StringReader reader = new StringReader((ddnaConfigAsset as TextAsset).text))
                {
                    using (XmlReader xmlReader = XmlReader.Create(reader))
                    {
                        // The XML root element must be named configuration for the serializer to
                        // map it onto Configuration.
                        result = new XmlSerializer(typeof(Configuration), new XmlRootAttribute("configuration")).Deserialize(xmlReader) as Configuration;
                    }
                }
            }
            else
            {
                result = new Configuration();
            }

            return result;
        }

        private System.DateTime? GetServerTime()
        {
            return MonoSingleton<BackendService>.Instance.ServerDateTime;
        }
    }
}
