/*
 * Picks one curve per hit direction by using the direction's integer value as the index into
 * curves.
 */
using UnityEngine;

namespace TaltaTix.Hope.Battle {
    [CreateAssetMenu(menuName = "HOPE/Animation State Directional")]
    public class MoveCurveStateDirectional : MoveCurveState {
        [SerializeField] public AnimCurve[] curves;

        public override AnimCurve GetCurve(AnimStateParams animStateParams, TrueSync.FP stateTime) {
            return curves[(int) animStateParams.Direction];
        }
    }
}
