// Replacement for Photon TrueSync's TrueSyncInput: Set* writes the local player's input for the tick being
// gathered (inside OnSyncedInput); Get* reads the input of the updated behaviour's owner (inside OnSyncedUpdate).
namespace TrueSync
{
    public static class TrueSyncInput
    {
        private static readonly InputData Empty = new InputData();

        internal static InputData Writing { get; set; }

        internal static InputData Reading { get; set; }

        public static void SetInt(byte key, int value)
        {
            Writing?.Set(key, value);
        }

        public static void SetFP(byte key, FP value)
        {
            Writing?.Set(key, value);
        }

        public static void SetBool(byte key, bool value)
        {
            Writing?.Set(key, value);
        }

        public static void SetString(byte key, string value)
        {
            Writing?.Set(key, value);
        }

        public static int GetInt(byte key)
        {
            return (Reading ?? Empty).Get(key, 0);
        }

        public static FP GetFP(byte key)
        {
            return (Reading ?? Empty).Get(key, FP.Zero);
        }

        public static bool GetBool(byte key)
        {
            return (Reading ?? Empty).Get(key, false);
        }

        public static string GetString(byte key)
        {
            return (Reading ?? Empty).Get(key, string.Empty);
        }
    }
}
