// The effects an animation state plays (one entry of FXData.States), as AuraState is for an aura.
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class EffectState : ScriptableObject
    {
        [SerializeField]
        public AnimationState State;

        [SerializeField]
        public List<AnimationEffectEvent> animationEffectEvent;
    }
}
