/*
 * Unity asset type whose subclasses supply a Bezier curve through GetData.
 */
using UnityEngine;

namespace TaltaTix.Utilities.Math {

    public abstract class BaseBezierCurveData : ScriptableObject {
        public abstract BaseBezierCurve GetData();
    }
}
