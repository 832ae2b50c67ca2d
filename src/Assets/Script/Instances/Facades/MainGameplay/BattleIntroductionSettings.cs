/*
 * Asset created from the HOPE asset menu that holds the introduction's camera values and times,
 * set in the Unity inspector. BattleIntroductionController treats the three times as seconds after
 * the introduction starts.
 */
using UnityEngine;

namespace TaltaTix.Hope.Battle.Introduction
{
    [CreateAssetMenu(menuName = "HOPE/Battle Introduction Settings")]
    public class BattleIntroductionSettings : ScriptableObject
    {
        [Header("Camera Settings")]
        [SerializeField] private Vector3 opponentCameraOffset;
        [SerializeField] private Quaternion opponentCameraRotation;
        [SerializeField] private float cameraTransitionStartTime;
        [SerializeField] private float cameraTransitionEndTime;
        [SerializeField] private float introductionEndTime;

        public Vector3 OpponentCameraOffset => opponentCameraOffset;

        public Quaternion OpponentCameraRotation => opponentCameraRotation;

        public float CameraTransitionStartTime => cameraTransitionStartTime;

        public float CameraTransitionEndTime => cameraTransitionEndTime;

        public float IntroductionEndTime => introductionEndTime;
    }
}
