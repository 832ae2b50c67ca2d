/*
 * Supplies camera transforms during the battle introduction in one of two modes. In the default
 * Free mode it returns the main camera's current pose, so the camera stays where it is; after
 * FocusOnOpponent it returns a pose placed relative to the opponent avatar using offsets from the
 * introduction settings. Init must supply the controller before the focused mode is queried.
 */
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Battle.Introduction
{
    public class IntroductionCameraPositionProvider : ICameraPositionProvider
    {
        private enum CameraState
        {
            Free,
            FocusOnOpponent
        }

        private BattleIntroductionController introductionController;
        private CameraState state;

        public IntroductionCameraPositionProvider()
        {
        }

        public void Init(BattleIntroductionController introductionController)
        {
            this.introductionController = introductionController;
        }

        public TransformData GetTransformData()
        {
            switch (state)
            {
                case CameraState.FocusOnOpponent:
                    return GetFocusOnEnemyTransform();
                case CameraState.Free:
                default:
                    return GetCameraTransform();
            }
        }

        public void FocusOnOpponent()
        {
            state = CameraState.FocusOnOpponent;
        }

        private TransformData GetCameraTransform()
        {
            return new TransformData(Camera.main.transform.position, Camera.main.transform.rotation);
        }

        private TransformData GetFocusOnEnemyTransform()
        {
            Vector3 enemyPosition = MonoSingleton<MainGameplayManager>.Instance.EnemyController.Avatar.transform.position;
            Quaternion enemyRotation = MonoSingleton<MainGameplayManager>.Instance.EnemyController.Avatar.transform.rotation;

            // Offset and rotation are in the opponent's local frame: an avatar turned 180 degrees
            // about Y with offset (0, 2, 3) puts the camera at its position plus (0, 2, -3), and
            // the settings rotation is applied after the avatar's.
            return new TransformData(
                enemyPosition + enemyRotation * introductionController.Settings.OpponentCameraOffset,
                enemyRotation * introductionController.Settings.OpponentCameraRotation);
        }
    }
}
