using UnityEngine;

namespace TaltaTix.Hope.Configs
{
    public static class ConfigsHelper
    {
        private const string EnvironmentsFolder = "Environments";

        // A settings asset for the region's environment, or the one shared by all regions.
        public static T GetEnvironmentConfig<T>(string region, string fileName) where T : ScriptableObject
        {
            T config = Resources.Load<T>(EnvironmentsFolder + "/" + region + "/" + fileName);
            return config != null ? config : Resources.Load<T>(EnvironmentsFolder + "/" + fileName);
        }
    }
}
