/*
 * Keeps one registry of social media platforms keyed by PlatformType, held in static fields shared
 * through the singleton. Initialize creates the Facebook platform, starts its SDK and registers
 * it. Get looks a platform up and logs an assertion and returns null when it is absent. SetDefault
 * stores one registered platform and GetDefault returns it. Clear empties the registry but leaves
 * the default reference as it was.
 */
using System.Collections.Generic;
using UnityEngine;
using TaltaTix.Utilities;

namespace TaltaTix.SocialMedia
{
    public class PlatformManager : Singleton<PlatformManager>
    {
        private static Dictionary<PlatformType, ISocialMediaPlatform> platforms;
        private static ISocialMediaPlatform defaultPlatform;

        public void Initialize()
        {
            // Initiate Dictionary
            if (platforms == null)
            {
                platforms = new Dictionary<PlatformType, ISocialMediaPlatform>();
            }

            Debug.Assert(!platforms.ContainsKey(PlatformType.Facebook), "Facebook platform already initialized!");
            var pf = new FacebookPlatform();
            pf.InitSDK();
            // Dictionary.Add throws if Facebook is already registered, so Clear must run before a
            // second Initialize.
            platforms.Add(PlatformType.Facebook, pf);
        }

        protected override void Clear()
        {
            platforms?.Clear();

            base.Clear();
        }

        /// <summary>
        /// Get the selected platform, return the value is an interface. Use function carefully
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public ISocialMediaPlatform Get(PlatformType type)
        {
            Debug.Assert(platforms != null || platforms.Count > 0, "Something is wrong with platforms");
            if (platforms.ContainsKey(type))
                return platforms[type];
            else
                Debug.LogAssertion(string.Format("This platform type is missing : {0}", type));

            return null;
        }

        public void SetDefault(PlatformType type)
        {
            Debug.Assert(platforms.ContainsKey(type), "There is something wrong with PlatfromType");

            defaultPlatform = platforms[type];
        }

        public ISocialMediaPlatform GetDefault()
        {
            return defaultPlatform;
        }
    }
}
