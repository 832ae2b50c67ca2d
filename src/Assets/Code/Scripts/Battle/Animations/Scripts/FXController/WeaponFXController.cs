/*
 * Component on a weapon exposing its mesh object, whose material FXController drives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class WeaponFXController : MonoBehaviour
    {
        public GameObject weaponObj;
        public List<FXTargetTransform> FXTargetsTransforms;
    }
}
