/*
 * Inspector-set camera properties for one camera mode, read-only at run time; SetCameraMode
 * applies the first matching entry's physical flag and clip planes to the camera.
 */
using System;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    [Serializable]
    public class CameraModeSettings
    {
        [SerializeField]
        private CameraMode mode;
        [SerializeField]
        private bool isPhysicalCamera;
        [SerializeField]
        private float nearClip;
        [SerializeField]
        private float farClip;

        public CameraMode Mode { get { return mode; } }
        public bool IsPhysicalCamera { get { return isPhysicalCamera; } }
        public float NearClip { get { return nearClip; } }
        public float FarClip { get { return farClip; } }
    }
}
