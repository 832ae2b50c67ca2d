// Stand-in for Unity's AudioClip: headless and silent, a blank clip of no samples (0 s long).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip()
        {
        }
    }
}
