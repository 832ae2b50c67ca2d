// Stand-in for Unity's AudioListener: headless and silent, a component that can be enabled and disabled.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
