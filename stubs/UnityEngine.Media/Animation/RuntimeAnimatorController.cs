// Stand-in for Unity's RuntimeAnimatorController and AnimatorOverrideController: headless. A controller is a list of
// clips; each state plays the clip of its own name, the default state is the first clip's. A blank
// controller, as a scene without its asset holds, has one blank default clip. An override controller swaps clips by
// the original clip's name.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimationClip> clips = new List<AnimationClip>();

        internal RuntimeAnimatorController()
        {
            clips.Add(new AnimationClip());
        }

        internal RuntimeAnimatorController(IEnumerable<AnimationClip> sourceClips)
        {
            clips.AddRange(sourceClips);
        }

        public AnimationClip[] animationClips
        {
            get { return clips.Select(Resolve).ToArray(); }
        }

        internal virtual AnimationClip Resolve(AnimationClip clip)
        {
            return clip;
        }

        internal string DefaultStateName
        {
            get { return clips.Count > 0 && clips[0] != null ? clips[0].name : string.Empty; }
        }

        internal AnimationClip ClipForState(string shortName)
        {
            AnimationClip clip = string.IsNullOrEmpty(shortName)
                ? clips.FirstOrDefault()
                : clips.FirstOrDefault(c => c != null && c.name == shortName);
            return clip == null ? null : Resolve(clip);
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController(RuntimeAnimatorController controller)
            : base(controller == null ? Enumerable.Empty<AnimationClip>() : controller.clips)
        {
        }

        public AnimationClip this[string name]
        {
            set { overrides[name] = value; }
        }

        internal override AnimationClip Resolve(AnimationClip clip)
        {
            return clip != null && overrides.TryGetValue(clip.name, out AnimationClip swapped) && swapped != null ? swapped : clip;
        }
    }
}
