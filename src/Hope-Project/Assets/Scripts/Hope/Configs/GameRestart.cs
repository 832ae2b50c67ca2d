using System.Collections.Generic;

namespace TaltaTix.Hope.Configs
{
    public static class GameRestart
    {
        // Names of the scene objects that a restart into "Loader" keeps; the singletons are handled on their own.
        public static readonly HashSet<string> ExcludedObjectList = new HashSet<string>();
    }
}
