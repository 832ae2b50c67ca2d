// The camera animations that go with the avatar's animation clips (one AnimationCameraPair each), found by clip name.
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class AnimationCameraMap : ScriptableObject
    {
        [SerializeField] private List<AnimationCameraPair> animations = new List<AnimationCameraPair>();

        public AnimationCameraPair GetAnimation(string avatarAnimation)
        {
            return animations.Find(pair => pair.AvatarAnimation == avatarAnimation);
        }
    }
}
