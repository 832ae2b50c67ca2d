/*
 * Serializable pairing of an avatar animation clip name with the camera clip to play alongside it;
 * set in the inspector or by the constructor, then read-only through its getters.
 */
using System;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
	[Serializable]
	public class AnimationCameraPair
	{
		[SerializeField, Tooltip("Avatar animation clip name")]
		private string avatarAnimation;
		[SerializeField]
		private AnimationClip cameraAnimation;

		public AnimationCameraPair(string animationName, AnimationClip cameraAnimation)
		{
			this.avatarAnimation = animationName;
			this.cameraAnimation = cameraAnimation;
		}

		public string AvatarAnimation
		{
			get { return avatarAnimation; }
		}

		public AnimationClip CameraAnimation
		{
			get { return cameraAnimation; }
		}
	}
}
