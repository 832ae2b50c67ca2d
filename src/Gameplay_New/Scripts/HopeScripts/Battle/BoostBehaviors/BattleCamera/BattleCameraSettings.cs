/*
 * Asset holding battle camera tuning for a weapon set: near and far distance, FOV and offsets that
 * the controller and normal provider interpolate between by avatar distance, plus optional Perlin
 * wiggle.
 */
using System;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    [CreateAssetMenu(menuName = "HOPE/Battle Camera Settings")]
    public class BattleCameraSettings : ScriptableObject
    {
        [Serializable]
        public class BattleCameraSettingsData
        {
            /// <summary>
            /// The avatar z-distance at which the normalized distance is 0 for the nearest setting
            /// and 1 for the farthest.
            /// </summary>
            public float Distance;
            public float FOV;
            public Vector3 LookAtOffset;
            public Vector3 CameraOffset;
        }

        public BattleCameraSettingsData NearestSettings { get { return nearestSettings; } }
        public BattleCameraSettingsData FarthestSettings { get { return farthestSettings; } }

        public bool IsCameraWiggling;
        public float CameraWigglingAmplitude;
        public float CameraWigglingSpeed;

        [SerializeField]
        private BattleCameraSettingsData nearestSettings;
        [SerializeField]
        private BattleCameraSettingsData farthestSettings;
    }
}
