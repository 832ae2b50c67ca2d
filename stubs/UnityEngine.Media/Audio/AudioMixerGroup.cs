// Stand-in for Unity's AudioMixerGroup: headless and silent, a blank mixer group asset that sources route to.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup()
        {
        }
    }
}
