/*
 * ScriptableObject collecting HitStates assets and indexing them by weapon set on first read of
 * HitStatesLookup. The dictionary is cached after that. Two assets with the same Weapon make Add
 * throw, and FXController's lookup fails for a weapon set that has no asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    [CreateAssetMenu(menuName = "HOPE/Hit Effect States Lib")]
    public class HitStatesLibrary : ScriptableObject
    {
        [SerializeField] public List<HitStates> HitStatesList;

        private Dictionary<AnimationWeaponSet, HitStates> lookup;
        public Dictionary<AnimationWeaponSet, HitStates> HitStatesLookup
        {
            get
            {
                if (lookup == null)
                {
                    lookup = new Dictionary<AnimationWeaponSet, HitStates>(HitStatesList.Count);
                
                    for (int i = 0; i < HitStatesList.Count; i++)
                    {
                        lookup.Add(HitStatesList[i].Weapon, HitStatesList[i]);
                    }
                }

                return lookup;
            }
        }
    }
}
