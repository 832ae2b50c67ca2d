/*
 * Drives the battle camera each frame by blending the poses of several camera position providers,
 * then adding a VFX offset and a distance-based field of view. Init picks the weapon's settings,
 * creates the default provider, creates or reparents the special provider and resets the blend so
 * only the default is active. SetPositionProvider switches the current provider and restarts a
 * timed transition. Update then raises the current provider's weight from 0 to 1 over
 * TransitionDuration, scales the others down, and averages every provider's pose by weight.
 * NormalizedDistance is computed first in Update, and the providers and GetFOV read it.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class BattleCameraController : MonoBehaviour
    {
        [System.Serializable]
        public struct CameraSettingsForWeapon
        {
            public AnimationWeaponSet WeaponType;
            public BattleCameraSettings CameraSettings;
        }

        [SerializeField]
        private List<CameraSettingsForWeapon> CameraSettingsList;

        [SerializeField]
        private BattleCameraSettings defaultSettings;
        [SerializeField]
        private CameraModeSettings[] cameraModeSettingsArray;
        /// <summary>
        /// Serialized, so the inspector value decides whether Update runs until Enable or Disable
        /// is called.
        /// </summary>
        [SerializeField]
        private bool isEnable;
        [SerializeField]
        private SpecialCameraPositionProvider specialCameraPrefab;
        [SerializeField, Tooltip("Duration of transition between position providers")]
        private float defaultTransitionDuration;

        private SpecialCameraPositionProvider specialCamera;
        private float modeChangeTime;
        private Animator cameraAnimator;
        private Transform myTransform;
        private Transform opponentTransform;
        private Camera camera;
        private TransformData vfxOffset = TransformData.Default;
        /// <summary>
        /// Blend weight of each provider; the weighted average in GetWeightedTransformData divides
        /// by the running total, so the weights need not sum to 1.
        /// </summary>
        private Dictionary<ICameraPositionProvider, float> positionProviderWeightMap;
        /// <summary>
        /// Holds every provider set since Init; none are removed, so a replaced provider decays to
        /// weight 0 and is then skipped.
        /// </summary>
        private HashSet<ICameraPositionProvider> positionProviders;
        private NormalCameraPositionProvider defaultPositionProvider;

        public ICameraPositionProvider CurrentPositionProvider { get; private set; }
        public BattleCameraSettings Settings { get; private set; }
        public float NormalizedDistance { get; private set; }
        public float TransitionDuration { get; private set; }

        public void Init(
          Camera camera,
          AnimationController myCharacterAnimation,
          Transform opponentCharacterTransform,
          WeaponType localPlayerWeaponType)
        {
            this.camera = camera;
            this.myTransform = myCharacterAnimation.transform;
            this.opponentTransform = opponentCharacterTransform;
            this.cameraAnimator = camera.GetComponent<Animator>();

            Debug.Assert(cameraAnimator != null, "missing camera animator");

            // A disabled Animator does not update by itself, so it does not move the camera that
            // Update positions; GetAnimator exposes it to callers.
            cameraAnimator.enabled = false;

            this.Settings = defaultSettings;

            // The first entry whose weapon set matches the local player's wins; with no match,
            // defaultSettings stays.
            foreach (var setting in CameraSettingsList) 
            {
                if (setting.WeaponType == localPlayerWeaponType.WeaponSet) 
                {
                    Settings = setting.CameraSettings;
                    break;
                }
            }

            defaultPositionProvider = new NormalCameraPositionProvider();
            defaultPositionProvider.Init(this, myCharacterAnimation.transform, opponentCharacterTransform);

            // On a repeat Init the existing special provider is kept and moved under the new
            // player transform instead of creating another one.
            if (specialCamera == null)
            {
                specialCamera = Instantiate(specialCameraPrefab, myTransform);
            }
            else
            {
                specialCamera.MountTransform.SetParent(myTransform);
            }

            specialCamera.Init(this, myCharacterAnimation);

            positionProviderWeightMap = new Dictionary<ICameraPositionProvider, float>();
            positionProviders = new HashSet<ICameraPositionProvider>();
            // Clearing the current provider stops SetPositionProvider from returning early when
            // the default was already current from an earlier Init. The default then gets into the
            // new set and map, and Update needs that entry to look up the current weight.
            CurrentPositionProvider = null;
            SetPositionProvider(defaultPositionProvider);
            SetCameraMode(CameraMode.Default);
        }

         public void SetPositionProvider(
          ICameraPositionProvider provider,
          float? transitionDuration = null)
        {
            // Null means go back to the default provider.
            if (provider == null)
            {
                provider = defaultPositionProvider;
            }
            // Setting the current provider again does nothing and does not restart the transition.
            if (provider == CurrentPositionProvider)
            {
                return;
            }
            positionProviders.Add(provider);
            // The new provider starts at weight 0 and grows to 1 over TransitionDuration, counted
            // from modeChangeTime.
            positionProviderWeightMap[provider] = 0;
            CurrentPositionProvider = provider;
            modeChangeTime = Time.time;
            TransitionDuration = transitionDuration.GetValueOrDefault(defaultTransitionDuration);
        }

        public void SetVFXOffset(Vector3 positionOffset, Quaternion rotationOffset)
        {
            this.vfxOffset = new TransformData(positionOffset, rotationOffset);
        }

        public void ClearVFXOffset()
        {
            this.vfxOffset = TransformData.Default;
        }

        public void SetCameraMode(CameraMode mode)
        {
            CameraModeSettings currentModeSettings = null;

            // The first entry with this mode is applied. If none matches, an assertion is logged
            // and the camera keeps its current physical flag and clip planes.
            foreach (var setting in cameraModeSettingsArray)
            {
                if (setting.Mode == mode)
                {
                    currentModeSettings = setting;
                    break;
                }
            }

            if (currentModeSettings != null)
            {
                camera.usePhysicalProperties = currentModeSettings.IsPhysicalCamera;
                camera.nearClipPlane = currentModeSettings.NearClip;
                camera.farClipPlane = currentModeSettings.FarClip;
            }
            else
            {
                Debug.LogAssertion(string.Format("Missing settings for camera mode: {0}", mode));
            }
        }

        private void Update()
        {
            // While disabled, the camera transform and FOV are left as they are.
            if (!this.isEnable)
            {
                return;
            }

            // Runs first because the normal provider and GetFOV both read NormalizedDistance.
            UpdateNormalizedDistance();
            UpdatePositionProviderWeightMap();
            var transformData = GetWeightedTransformData();
            // The position offset is added in world space; the rotation offset is multiplied after
            // the blended rotation, so it turns about the camera's own axes.
            transformData.Position += vfxOffset.Position;
            transformData.Rotation *= vfxOffset.Rotation;
            this.camera.transform.position = transformData.Position;
            this.camera.transform.rotation = transformData.Rotation;
            this.camera.fieldOfView = GetFOV();
        }

        private void UpdatePositionProviderWeightMap()
        {
            // Transition progress is 0 at the switch and 1 once TransitionDuration has passed; a
            // zero or negative duration jumps straight to 1.
            float lerp = TransitionDuration > 0 ? Mathf.Clamp01((Time.time - modeChangeTime) / TransitionDuration) : 1;
            float lerpInv = 1 - lerp;
            // This is the share the other providers held last frame, and each of them is rescaled
            // so together they shrink to 1 - lerp. Example: old A at 1, new B at 0; at lerp 0.5, A
            // becomes 1 × 0.5 / 1 = 0.5; next frame at lerp 0.6, A becomes 0.5 × 0.4 / 0.5 = 0.4.
            float totalWeightInv = 1 - positionProviderWeightMap[CurrentPositionProvider];

            foreach (var positionProvider in positionProviders)
            {
                if (positionProvider == CurrentPositionProvider)
                {
                    positionProviderWeightMap[positionProvider] = lerp;
                }
                else if(totalWeightInv > 0)
                {
                    positionProviderWeightMap[positionProvider] *= lerpInv / totalWeightInv;
                }
            }
        }

        private TransformData GetWeightedTransformData()
        {
            var position = Vector3.zero;
            var rotation = Quaternion.identity;
            float totalWeight = 0;

            // Keeps a running weighted average by lerping each pose in by its weight over the
            // total so far. With weights 0.4 (P1) then 0.6 (P2), the first t = 1 gives P1, then t
            // = 0.6 gives 0.4·P1 + 0.6·P2. Rotation uses the same scheme with Quaternion.Lerp.
            foreach (var kvp in positionProviderWeightMap)
            {
                var weight = kvp.Value;
                
                // Skips faded-out providers without calling GetTransformData on them.
                if (weight <= Mathf.Epsilon)
                {
                    continue;
                }

                var data = kvp.Key.GetTransformData();
                float lerp = weight / (totalWeight + weight);
                position = Vector3.Lerp(position, data.Position, lerp);
                rotation = Quaternion.Lerp(rotation, data.Rotation, lerp);
                totalWeight += weight;
            }

            return new TransformData(position, rotation);
        }

        private void UpdateNormalizedDistance()
        {
            // Only separation along the world z axis counts.
            float distance = Mathf.Abs((myTransform.position - opponentTransform.position).z);
            // Maps the distance to 0 at the nearest setting and 1 at the farthest, clamped; with
            // nearest 2, farthest 10 and distance 6 the result is 0.5.
            this.NormalizedDistance = Mathf.Clamp01((distance - this.Settings.NearestSettings.Distance) / (this.Settings.FarthestSettings.Distance - this.Settings.NearestSettings.Distance));
        }

        public void Enable()
        {
            this.isEnable = true;
        }

        public void Disable()
        {
            this.isEnable = false;
        }

        public Animator GetAnimator()
        {
            return cameraAnimator;
        }

        private float GetFOV()
        {
            return Mathf.Lerp(this.Settings.NearestSettings.FOV, this.Settings.FarthestSettings.FOV, this.NormalizedDistance);
        }
    }
}
