/*
 * A ScriptableObject asset that holds one Connection's settings.
 */
using UnityEngine;

namespace TaltaTix.Backend
{
    [CreateAssetMenu(menuName = "TaltaTix/Generics/BackendSettings")]
    public class BackendSettings : ScriptableObject
    {
        public Connection connection;
    }
}
