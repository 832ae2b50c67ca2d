/*
 * Keeps a dictionary of extra context for error reports, with entries for room id, game data
 * version, game data hash and last button pressed. ResetContext must run before any setter,
 * because the dictionary is null until then. ResetContext creates a fresh dictionary and passes it
 * to ErrorTrackerManager.SetExtraData.
 */
using System.Collections.Generic;
using TaltaTix.ErrorTracker;
using TrueSync;

namespace TaltaTix.Hope.ErrorTracking
{
    public static class HopeErrorTrackerHelper
    {
        private const string roomIDKey = "roomID";
        private const string gameDataVersionKey = "gameDataVersion";
        private const string gameDataHashKey = "gameDataHash";
        private const string lastButtonKey = "lastButton";
        private static Dictionary<string, object> context;

        public static void ResetContext()
        {
            context = new Dictionary<string, object>();
            ErrorTrackerManager.SetExtraData(context);
        }

        public static void SetRoomID(string roomID)
        {
            SetKeyValue(roomIDKey, roomID);
        }

        public static void SetGameDataVersion(string version)
        {
            SetKeyValue(gameDataVersionKey, version);
        }

        public static void SetLastButton(string buttonHierarchyPath)
        {
            SetKeyValue(lastButtonKey, buttonHierarchyPath);
        }

        public static void SetGameDataHash(string hash)
        {
            SetKeyValue(gameDataHashKey, hash);
        }

        /// <summary>
        /// A null value removes the key instead of storing null, so SetRoomID(null) drops roomID
        /// from the context. Setters change the dictionary in place and never call SetExtraData
        /// again.
        /// </summary>
        private static void SetKeyValue(string key, object value)
        {
            if (value != null)
                context[key] = value;
            else
                context.Remove(key);
        }
    }
}
