/*
 * Maps UI positions onto a curve drawn between two transforms. A position is projected onto the
 * start-end line along x or y, depending on orientation, to give a fraction t. The point at t on
 * that line is then pushed sideways by the curve's value at t times the rect's size, plus an
 * optional offset in pixels. OnDrawGizmos draws the same path in the editor with twenty segments
 * and marks the keyframes.
 */
using UnityEngine;

namespace TaltaTix.Hope.UI
{
    public class UICurve :MonoBehaviour
    {
        private const int gizmosLines = 20;

        [SerializeField]
        private Transform startPoint;

        [SerializeField]
        private Transform endPoint;

        [SerializeField]
        private CurveOrientation orientation;

        [SerializeField]
        private AnimationCurve curve;
        
        private RectTransform selfTransform;
        
        public CurveOrientation Orientation { get { return orientation; } }

        private bool isHorizontal { get { return orientation == CurveOrientation.Horizontal; } }

		#region Getters
		public Vector3 GetCurvedPosition(Vector3 position, float offset = 0)
		{
			float normalizedPosition;
			if (isHorizontal)
			{
				// The fraction of the way from start to end along the main axis. Start x 0, end x
				// 200 and position x 50 give 0.25. Values outside 0..1 are kept, and equal start
				// and end coordinates give an infinite or NaN fraction.
				normalizedPosition = (position.x - startPoint.position.x) / (endPoint.position.x - startPoint.position.x);
			}
			else
			{
				normalizedPosition = (position.y - startPoint.position.y) / (endPoint.position.y - startPoint.position.y);
			}

			return GetPosition(normalizedPosition, offset);
		}

		private Vector3 GetPosition(float normalizedPosition, float offset = 0)
		{
			// Filled on first use. If the object has no RectTransform the cast yields null, and
			// the TransformVector call below throws.
			if (selfTransform == null)
			{
				selfTransform = transform as RectTransform;
			}

            // LerpUnclamped extends the line past both ends, while the curve lookup below clamps t
            // to 0..1. Beyond the ends, the sideways shift therefore stays at the end values.
            Vector3 position = Vector3.LerpUnclamped(startPoint.position, endPoint.position, normalizedPosition);

            // Converts one local unit to world units per axis, so rect sizes and pixel offsets
            // scale with the canvas.
            Vector2 pixelToWorldCacer = selfTransform.TransformVector(Vector2.one);

            if (curve != null)
            {
                if (isHorizontal)
                {
                    // A curve value of 1 shifts by the full rect height. Height 100, scale 0.01
                    // and value 0.5 move the point up 0.5 world units.
                    position.y += (selfTransform.rect.size.y * pixelToWorldCacer.y *
                                   curve.Evaluate(Mathf.Clamp01(normalizedPosition)));
				}
                else
                {
                    position.x += (selfTransform.rect.size.x * pixelToWorldCacer.x*
                                   curve.Evaluate(Mathf.Clamp01(normalizedPosition)));
				}
            }
			    
            if (isHorizontal)
            {
                position.y += offset * pixelToWorldCacer.y;
            }
            else
            {
                position.x += offset * pixelToWorldCacer.x;
            }

			return position;
        }
        #endregion

        private void OnDrawGizmos()
        {
            if (startPoint == null || endPoint == null)
            {
                return;
            }

            Gizmos.color = Color.blue;
			
			// Splits 0..1 into twenty equal steps, each drawn as a straight line.
			float normalizedSize = 1.0f / (gizmosLines);
			
			for (int i = 0; i < gizmosLines; i++)
			{
                float start = i * normalizedSize;
                float end = (i + 1) * normalizedSize;
				
                Gizmos.DrawLine(GetPosition(start), GetPosition(end));
            }

            Gizmos.color = Color.cyan;

            if (curve != null)
            {
                foreach (Keyframe keyframe in curve.keys)
                {
                    // Keyframe times are used as fractions, so the markers lie on the path's span
                    // only when the curve runs from time 0 to 1.
                    Gizmos.DrawSphere(GetPosition(keyframe.time), 4.0f);
                }
            }
            else
            {
                Gizmos.DrawSphere(GetPosition(0), 4.0f);
                Gizmos.DrawSphere(GetPosition(1), 4.0f);
            }
        }

        public enum CurveOrientation
        {
            Vertical,
            Horizontal
        }
    }
}
