/*
 * ScriptableObject listing the effect states for one weapon set and indexing them by animation
 * state on first read of FXStatesLookup. When several entries share a state, the first one in the
 * list wins and later ones are ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class FXData : ScriptableObject
    {
        [SerializeField] public AnimationWeaponSet WeaponSet;
        [SerializeField] public List<EffectState> States;

        private Dictionary<AnimationState, EffectState> lookup;
        public Dictionary<AnimationState, EffectState> FXStatesLookup
        {
            get
            {
                // Built once and cached, so changes to States after the first read are not picked
                // up.
                if (lookup == null)
                {
                    lookup = new Dictionary<AnimationState, EffectState>(States.Count);
                    
                    for (int i = 0; i < States.Count; i++)
                    {
                        if (lookup.ContainsKey(States[i].State)) continue;
                        lookup.Add(States[i].State, States[i]);
                    }
                }

                return lookup;
            }
        }
    }
}
