/*
 * Pairs the fixed-point move curve with the speed curve of one clip.
 */
using System;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.Battle {
    [Serializable]
    public class AnimCurve {
        [SerializeField] public FPCurve MoveCurve;
        [SerializeField] public SpeedCurve SpeedCurve;
    }
}
