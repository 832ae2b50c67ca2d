// A camera shake that an animation's effect event spawns: shakes the main camera along ShakeCurve (weaker the farther
// the camera is from the shake), then puts the camera back and removes itself.
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class FXCameraShake : MonoBehaviour
    {
        public float Speed;
        public float Magnitude;
        public AnimationCurve ShakeCurve;
        public float DistanceForce;
        public float RotationDamper;

        /// <summary>
        /// The main camera's transform, looked up once in Start. When there is no main camera it is
        /// null, and the shake removes itself on its first LateUpdate.
        /// </summary>
        private Transform target;
        /// <summary>
        /// This offset and roll were applied last frame. Each LateUpdate takes them off before
        /// applying new ones, so the shake doesn't add up on the camera frame after frame.
        /// </summary>
        private Vector3 positionOffset;
        private float rollOffset;
        private float elapsed;

        private void Start()
        {
            target = Camera.main != null ? Camera.main.transform : null;
        }

        private void LateUpdate()
        {
            if (target == null)
            {
                Destroy(gameObject);
                return;
            }

            target.localPosition -= positionOffset;
            target.localRotation *= Quaternion.Euler(0f, 0f, -rollOffset);

            elapsed += Time.deltaTime;
            // The shake ends at the time of the curve's last key, and at once for an empty curve.
            // The last offset has already been taken off above, so the camera is left where it
            // was.
            if (ShakeCurve.length == 0 || elapsed >= ShakeCurve[ShakeCurve.length - 1].time)
            {
                positionOffset = Vector3.zero;
                rollOffset = 0f;
                Destroy(gameObject);
                return;
            }

            float distance = (transform.position - target.position).magnitude;
            // The falloff is the force over the squared distance, with the distance floored at 1
            // and the result clamped to 0..1. With DistanceForce 4, a distance of 4 gives 4/16 =
            // 0.25, while a distance of 1 gives 4, clamped to 1.
            float falloff = Mathf.Clamp01(DistanceForce / Mathf.Max(distance * distance, 1f));
            float strength = Magnitude * ShakeCurve.Evaluate(elapsed) * falloff;
            float phase = elapsed * Speed;

            positionOffset = new Vector3(Mathf.Sin(phase), Mathf.Sin(phase * 1.3f + 1f), 0f) * strength;
            // The roll follows the sideways offset scaled down by RotationDamper. A zero or
            // negative damper gives no roll.
            rollOffset = RotationDamper > 0f ? positionOffset.x / RotationDamper : 0f;

            target.localPosition += positionOffset;
            target.localRotation *= Quaternion.Euler(0f, 0f, rollOffset);
        }
    }
}
