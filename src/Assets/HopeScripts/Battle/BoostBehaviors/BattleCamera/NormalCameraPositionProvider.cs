/*
 * Computes the regular battle camera pose from the two avatars. The camera sits at an offset from
 * the player and looks at a point offset from the midpoint between the avatars. Both offsets are
 * blended between the nearest and farthest settings by the controller's NormalizedDistance and are
 * expressed in a frame facing from player to opponent; optional Perlin wiggle is added to the
 * position.
 */
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
	public class NormalCameraPositionProvider : ICameraPositionProvider
	{
		private Transform myTransform;
		private Transform opponentTransform;

		private BattleCameraController controller;
		public void Init(BattleCameraController controller, Transform playerAvatar, Transform opponentAvatar)
        {
			this.controller = controller;
			this.myTransform = playerAvatar;
			this.opponentTransform = opponentAvatar;
        }

		public TransformData GetTransformData()
		{
			var lookAt = GetLookAt();
			var cameraPosition = AddOffset(myTransform.position, GetCameraPosition());

			if (controller.Settings.IsCameraWiggling) {
				cameraPosition += MathHelper.SimplePerlinNoise(
					Time.time * this.controller.Settings.CameraWigglingSpeed) *
					this.controller.Settings.CameraWigglingAmplitude;
			}

			var rotation = Quaternion.LookRotation(lookAt - cameraPosition);
			return new TransformData(cameraPosition, rotation);
		}

		private Vector3 GetCameraPosition()
		{
			return Vector3.Lerp(controller.Settings.NearestSettings.CameraOffset, controller.Settings.FarthestSettings.CameraOffset, controller.NormalizedDistance);
		}

        private Vector3 GetLookAt()
        {
			var lookAtOffset = Vector3.Lerp(controller.Settings.NearestSettings.LookAtOffset, controller.Settings.FarthestSettings.LookAtOffset, controller.NormalizedDistance);
			Vector3 position = AddOffset((myTransform.position + opponentTransform.position) / 2, lookAtOffset);
			return position;
        }

		private Vector3 AddOffset(Vector3 v, Vector3 offset)
        {
			// x runs to the player's right (up × forward), z toward the opponent, and y along
			// world up. If both avatars share a position, forward is zero and only the y offset
			// applies.
			Vector3 forward = (opponentTransform.position - myTransform.position).normalized;
			v += Vector3.Cross(Vector3.up, forward) * offset.x;
			v += forward * offset.z;
			v.y += offset.y;
			return v;
		}
    }
}
