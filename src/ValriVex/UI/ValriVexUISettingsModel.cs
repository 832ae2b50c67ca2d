/*
 * Keeps the logger's UI settings in a single static instance persisted to PlayerPrefs as JSON.
 * Create loads that instance, or builds defaults when nothing is stored, and pushes enable,
 * channel and level into ValriVex. Every other static method throws InvalidOperationException
 * until Create has run. Setters change only memory. Save first copies the logger's current enable,
 * channel and level back into the instance, so changes made directly through ValriVex are
 * persisted too.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace TaltaTix.Log.UI
{
    public class ValriVexUISettingsModel
    {
        private static ValriVexUISettingsModel instance;

        private ValriVexUISettingsModel() {}

        public string MailAddress { get; set; }
        public int MaxLogCharacter { get; set; }
        public LogChannel Channel { get; set; }
        public bool IsEnable { get; set; }
        public LogLevel Level { get; set; }

        /// <summary>
        /// Defaults used when nothing is stored. A stored limit of zero, including one whose field
        /// is absent from the stored JSON, is also replaced by defaultMaxLogCharacter.
        /// </summary>
        const string defaultEmailAddress = "logs@studio.example";
        const string loggerSettingsKey = "ValriVexSettings";
        const int defaultMaxLogCharacter = 1500;

        public static void Create()
        {
            // Calls after the first do nothing, so settings are read from PlayerPrefs only once.
            if (instance == null)
            {
                var json = PlayerPrefs.GetString(loggerSettingsKey, string.Empty);
                if (!string.IsNullOrEmpty(json))
                {
                    instance = JsonConvert.DeserializeObject<ValriVexUISettingsModel>(json);
                    if (instance.MaxLogCharacter == 0)
                    {
                        instance.MaxLogCharacter = defaultMaxLogCharacter;
                    }
                }
                // Also reached when the stored JSON deserializes to null, such as the literal
                // null.
                if (instance == null)
                {
                    instance = new ValriVexUISettingsModel()
                    {
                        MailAddress = defaultEmailAddress,
                        MaxLogCharacter = defaultMaxLogCharacter,
                        Channel = LogChannel.All,
                        IsEnable = true,
                        Level = LogLevel.Info,
                    };
                }

                ValriVex.SetEnable(instance.IsEnable);
                ValriVex.SetAcceptableLogChannel(instance.Channel);
                ValriVex.SetAcceptableLogLevel(instance.Level);
            }
        }

        public static void Save()
        {
            if (instance == null)
            {
                throw new InvalidOperationException("Cannot save Settings. Please call create first.");
            }

            instance.Channel = ValriVex.GetAcceptableLogChannel();
            instance.Level = ValriVex.GetAcceptableLogLevel();
            instance.IsEnable = ValriVex.IsEnabled();
            

            string json = JsonConvert.SerializeObject(instance);

            PlayerPrefs.SetString(loggerSettingsKey, json);
            PlayerPrefs.Save();
        }

        public static string GetMailAddress()
        {
            if (instance == null)
            {
                throw new InvalidOperationException("Cannot Get Email Address. Please call create first.");
            }

            return instance.MailAddress;
        }

        public static int GetMaxLogCharacter()
        {
            if (instance == null)
            {
                throw new InvalidOperationException("Cannot Get Max Log Character. Please call create first.");
            }

            return instance.MaxLogCharacter;
        }

        public static void SetMailAddress(string address)
        {
            if (instance == null)
            {
                throw new InvalidOperationException("Cannot Get Email Address. Please call create first.");
            }

            instance.MailAddress = address;
        }

        public static void SetMaxLogCharacter(int num)
        {
            if (instance == null)
            {
                throw new InvalidOperationException("Cannot Get Max Log Character. Please call create first.");
            }

            instance.MaxLogCharacter = num;
        }

    }
}
