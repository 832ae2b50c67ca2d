/*
 * Speed curve asset wrapping a Unity AnimationCurve; SetLinear makes it a flat value of 1 from
 * time 0 to 1.
 */
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    [CreateAssetMenu(menuName = "HOPE/Speed Curve")]
    public class SpeedCurve : FPCurve
    {
        [SerializeField]
        private AnimationCurve curve;

        public void SetLinear()
        {
            this.curve = AnimationCurve.Linear(0, 1, 1, 1);
        }
    }
}
