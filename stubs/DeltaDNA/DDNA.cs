// Stand-in for the DeltaDNA analytics SDK's DDNA: headless, sends nothing over the network; each recorded
// event is printed with UnityEngine.Debug.Log.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace DeltaDNA
{
    public class DDNA
    {
        private const string firstRunKey = "DDSDK_FIRST_RUN";

        private static readonly JsonSerializerOptions printOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private Func<DateTime?> timestampFunc;

        public Settings Settings { get; } = new Settings();

        public bool HasStarted { get; private set; }

        public string UserID { get; private set; }

        public void SetTimestampFunc(Func<DateTime?> func)
        {
            timestampFunc = func;
        }

        public void StartSDK(Configuration config, string userID)
        {
            UserID = userID;
            HasStarted = true;
            Debug.Log("[DeltaDNA] started for user " + userID + " in environment " + config.environmentKey);

            if (!PlayerPrefs.HasKey(firstRunKey))
            {
                PlayerPrefs.SetInt(firstRunKey, 1);
                if (Settings.OnFirstRunSendNewPlayerEvent)
                {
                    RecordEvent(new GameEvent("newPlayer"));
                }
            }
        }

        public void RecordEvent(GameEvent gameEvent)
        {
            if (!HasStarted)
            {
                Debug.LogWarning("[DeltaDNA] not started, event dropped: " + gameEvent.Name);
                return;
            }

            var record = new Dictionary<string, object>
            {
                { "eventName", gameEvent.Name },
                { "userID", UserID }
            };
            var timestamp = timestampFunc?.Invoke();
            if (timestamp.HasValue)
            {
                record["eventTimestamp"] = timestamp.Value.ToString("yyyy-MM-dd HH:mm:ss.fff");
            }
            record["eventParams"] = gameEvent.Parameters;
            Debug.Log("[DeltaDNA] " + JsonSerializer.Serialize(record, printOptions));
        }
    }
}
