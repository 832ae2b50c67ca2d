/*
 * Base for curves that map a parameter t to a 3D point.
 */
using UnityEngine;

namespace TaltaTix.Utilities.Math {
    public abstract class BaseBezierCurve {
        public abstract Vector3 CalculateBezierPoint(float t);
    }
}
