/*
 * Provides named fade configs loaded from Resources under one folder and cached in a static
 * dictionary. Each name is loaded only once while that dictionary lives, and every caller shares
 * the result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    public class SoundFadeVolume
    {
        const string fadeVolumeConfigPath = "Config/Sound/";
        const string defaultFadeConfigName = "DefaultFadeVolumeConfig";
        const string battleFadeConfigName = "BattleFadeVolumeConfig";
        const string lootboxFadeConfigName = "LootboxAmbientFadeConfig";
        static Dictionary<string, FadeVolumeConfig> configLookUp = new Dictionary<string, FadeVolumeConfig>();

        public static FadeVolumeConfig DefaultConfig
        {
            get
            {
                return GetConfig(defaultFadeConfigName);
            }
        }

        public static FadeVolumeConfig BattleConfig
        {
            get
            {
                return GetConfig(battleFadeConfigName);
            }
        }

        public static FadeVolumeConfig LootboxAmbientConfig
        {
            get
            {
                return GetConfig(lootboxFadeConfigName);
            }
        }

        /// <summary>
        /// The path is the folder plus the name, for example Config/Sound/BattleFadeVolumeConfig;
        /// the result of the first load is stored and returned on every later call for that name.
        /// </summary>
        static FadeVolumeConfig GetConfig(string configName)
        {
            if (!configLookUp.ContainsKey(configName))
            {
                FadeVolumeConfig battleFadeConfig = Resources.Load<FadeVolumeConfig>(fadeVolumeConfigPath + configName);
                configLookUp.Add(configName, battleFadeConfig);
            }
            return configLookUp[configName];
        }
    }
}
