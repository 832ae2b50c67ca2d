/*
 * Gives a Photon behaviour a static Instance, read from MonoSingleton<T>.
 */
using Photon;

namespace TaltaTix.Utilities
{
    public class PunSingleton<T> : PunBehaviour where T : PunBehaviour
    {
        public static T Instance
        {
            get { return MonoSingleton<T>.Instance; }
        }
    }
}
