// Stand-in for Unity's AnimationClip: headless, a blank clip: it has a name and no keys, so it lasts 0 s.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        internal AnimationClip()
        {
        }

        public float length
        {
            get { return 0f; }
        }
    }
}
