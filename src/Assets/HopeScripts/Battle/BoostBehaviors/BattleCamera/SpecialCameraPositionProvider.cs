/*
 * Supplies a camera pose taken from a camera animation clip that plays in step with the avatar's
 * move curve. When the curve changes, the paired camera clip is swapped into an override
 * controller slot; when the curve time changes, the animator is posed at that time. While a clip
 * plays, this provider claims the battle camera controller. It smooths the animated mount pose and
 * blends it in from the main camera. When no clip applies, it hands control back to the default
 * provider.
 */
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    [ExecuteInEditMode]
    public class SpecialCameraPositionProvider : MonoBehaviour, ICameraPositionProvider
    {
        [SerializeField, Tooltip("Interporation duration to smooth out camera movement which affected by network update rate")]
        private float interpolationDuration;

        private float startTime;
        private Vector3 position;
        private Quaternion rotation;
        private AnimationController avatarAnimation;
        private Animator animator;
        private AnimatorOverrideController animatorOverride;
        private int animatorState;
        private AnimationClip defaultAnimation;
        private AnimationClip currentAnimation;
        private float currentAnimationLength;
        private FP time;
        private BattleCameraController cameraController;

        public Transform MountTransform { get; private set; }
        /// <summary>
        /// True while a non-default clip is set and its normalized time has not reached 1.
        /// </summary>
        public bool HasAnimation => normalizedTime < FP.One && currentAnimation != defaultAnimation;

        public TransformData transformData { get; private set; }

        /// <summary>
        /// Elapsed curve time over clip length, or 0 for a zero-length clip; it is not clamped here
        /// and can exceed 1.
        /// </summary>
        private FP normalizedTime => currentAnimationLength > 0 ? time / (FP)currentAnimationLength : 0;
        private AnimationCameraMap animationMap => avatarAnimation?.AnimationCameraMap;
        private MoveCurveStateController curveController => avatarAnimation?.MoveCurveController;

        public void Init(BattleCameraController cameraController, AnimationController avatarAnimation)
        {
            // Unsubscribes from the previous avatar's curve controller before avatarAnimation is
            // replaced, since curveController reads through it.
            CleanUp();
            this.cameraController = cameraController;
            this.avatarAnimation = avatarAnimation;
            this.curveController.CurveChanged += OnCurveChanged;
            this.curveController.CurveTimeChanged += OnCurveTimeChanged;
            // Syncs to whatever curve and time are already active.
            UpdateAnimation();
        }

        public TransformData GetTransformData()
        {
            return transformData;
        }

        public void UpdateAnimation()

        {
            OnCurveChanged();
            OnCurveTimeChanged();
        }

        public void SetTime(FP time)
        {
            this.time = time;
            animator.Play(animatorState, 0, Mathf.Clamp01(normalizedTime.AsFloat()));
            // The animator is disabled, so this zero-length update is what applies the pose at the
            // new time right away.
            animator.Update(0);
        }

        private void Awake()
        {
            MountTransform = transform;
            animator = GetComponent<Animator>();
            // Disabled so the clip advances only through SetTime, following curve time rather than
            // frame time.
            animator.enabled = false;
            animatorState = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            animatorOverride = new AnimatorOverrideController(animator.runtimeAnimatorController);
            animator.runtimeAnimatorController = animatorOverride;
            // The first clip of the controller is the slot SetAnimation overrides, and it also
            // stands for no camera animation.
            defaultAnimation = animatorOverride.animationClips[0];
        }

        private void Update()
        {
            if (!HasAnimation)
            {
                return;
            }

            // Smooths toward the animated mount by closing part of the gap each frame; with
            // interpolationDuration 0.1 and a 0.016 s frame, 16% of the gap closes. A zero
            // duration snaps.
            float lerp = interpolationDuration > 0 ? Time.deltaTime / interpolationDuration : 1;
            position = Vector3.Lerp(position, MountTransform.position, lerp);
            rotation = Quaternion.Lerp(rotation, MountTransform.rotation, lerp);
            // Blends in from the main camera's current pose over the controller's transition
            // duration, counted from when the clip was set.
            float blendLerp = Mathf.Clamp01((Time.time - startTime) / cameraController.TransitionDuration);
            transformData = new TransformData(
                Vector3.Lerp(Camera.main.transform.position, position, blendLerp),
                Quaternion.Lerp(Camera.main.transform.rotation, rotation, blendLerp));
        }

        private void OnDestroy()
        {
            CleanUp();
        }

        private void CleanUp()
        {
            if (curveController != null)
            {
                curveController.CurveChanged -= OnCurveChanged;
                curveController.CurveTimeChanged -= OnCurveTimeChanged;
            }
        }

        private void OnCurveChanged()
        {
            // Picks the camera clip paired with the curve's clip name; no pair means no camera
            // animation.
            var animationPair = animationMap.GetAnimation(curveController.ClipName);
            SetAnimation(animationPair == null ? null : animationPair.CameraAnimation);
        }

        private void OnCurveTimeChanged()
        {
            if (HasAnimation)
            {
                SetTime(curveController.CurrentCurveTime);
            }
        }

        private void SetAnimation(AnimationClip animation)
        {
            // Null falls back to the default clip, which leaves HasAnimation false.
            currentAnimation = animation ?? defaultAnimation;
            animatorOverride[defaultAnimation.name] = currentAnimation;
            currentAnimationLength = currentAnimation.length;
            time = FP.Zero;
            startTime = Time.time;

            if (HasAnimation)
            {
                // Seeds smoothing from the current camera so the special pose starts where the
                // camera already is.
                position = Camera.main.transform.position;
                rotation = Camera.main.transform.rotation;
                cameraController.SetPositionProvider(this);
                // Runs once now so transformData is filled before the controller first samples it.
                Update();
            }
            else if (cameraController.CurrentPositionProvider == this)
            {
                cameraController.SetPositionProvider(null);
            }
        }

        private void OnDrawGizmos()
        {
            DrawGizmos(Color.gray);
        }

        private void OnDrawGizmosSelected()
        {
            DrawGizmos(Color.green, true);
        }

        /// <summary>
        /// Shows the mount as a sphere; when selected, it also draws the main camera's frustum at
        /// the mount pose.
        /// </summary>
        private void DrawGizmos(Color color, bool showFrustum = false)
        {
            Gizmos.color = color;
            Gizmos.DrawSphere(MountTransform.position, 0.1f);
            if (showFrustum)
            {
                var camera = Camera.main;
                Gizmos.matrix = Matrix4x4.TRS(MountTransform.position, MountTransform.rotation, Vector3.one);
                Gizmos.DrawFrustum(Vector3.zero, camera.fieldOfView, camera.farClipPlane, camera.nearClipPlane, camera.aspect);
            }
        }
    }
}
