/*
 * Swaps the runtime animator controller on this object's Animator between emote controllers and
 * per-weapon execution controllers, looking up the Animator again on each call.
 */
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
	public class CameraAnimatorContainer : MonoBehaviour
	{
		[SerializeField, NotNull]
		private RuntimeAnimatorController gwExecutionAnimator = null;
		[SerializeField, NotNull]
		private RuntimeAnimatorController lsExecutionAnimator = null;
		[SerializeField, NotNull]
		private RuntimeAnimatorController sasExecutionAnimator = null;
		[SerializeField, NotNull]
		private RuntimeAnimatorController emoteAnimator = null;
		[SerializeField, NotNull]
		private RuntimeAnimatorController emoteShopAnimator = null;

		/// <summary>
		/// A true shop flag picks the shop emote controller; false picks the regular one.
		/// </summary>
		public void ActivateEmoteAnimator(bool shop)
		{
			Animator animator = GetComponent<Animator>();
			Debug.Assert(animator, "Missing animator componnent!");
			if (shop)
			{
				animator.runtimeAnimatorController = emoteShopAnimator;
			}
			else
			{
				animator.runtimeAnimatorController = emoteAnimator;
			}
		}

		public void ActivateExecutionAnimator(AnimationWeaponSet weaponType)
		{
			Animator animator = GetComponent<Animator>();
			Debug.Assert(animator, "Missing animator componnent!");

			// Only Axe, LS and SAS have execution controllers; any other weapon set leaves the
			// current controller in place.
			switch (weaponType)
			{
				case AnimationWeaponSet.Axe:
					animator.runtimeAnimatorController = gwExecutionAnimator;
					return;
				case AnimationWeaponSet.LS:
					animator.runtimeAnimatorController = lsExecutionAnimator;
					return;
				case AnimationWeaponSet.SAS:
					animator.runtimeAnimatorController = sasExecutionAnimator;
					return;
			}
        }
	}
}
