// Stand-in for Unity's ScriptableObject: headless. CreateInstance fills serialized defaults as Unity's
// deserialiser would and calls Awake/OnEnable by name.
using UnityEngine.Headless;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Engine.CreateScriptableObject(typeof(T), null);
        }
    }
}
