/*
 * ScriptableObject describing hit effects for one weapon set: which avatar FX target each hit
 * direction uses, kept separately for direct and blocked hits, and which prefab each hit type and
 * strength spawns. FXController copies these lists into dictionaries, so each key must be unique.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    [CreateAssetMenu(menuName = "HOPE/Hit Effect States")]
    public class HitStates : ScriptableObject
    {
        [System.Serializable]
        public struct DirectionTargets
        {
            public HitDirection HitDir;
            public FXTarget FXTgt;
        }

        [System.Serializable]
        public struct HitFXLib
        {
            public HitType TypeOfHit;
            public List<HitFXPrefab> FXPrefabs;
        }

        [System.Serializable]
        public struct HitFXPrefab
        {
            public HitStrength HitStr;
            public GameObject FXGO;
        }

        public AnimationWeaponSet Weapon;

        public List<DirectionTargets> DirectHitTargets;
        public List<DirectionTargets> BlockedHitTargets;

        public List<HitFXLib> Lib;
    }
}
