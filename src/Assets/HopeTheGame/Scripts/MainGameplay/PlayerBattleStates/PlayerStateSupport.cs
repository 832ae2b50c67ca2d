/*
 * Support primary state that runs a casting action and then a cast action. It collects casting
 * status effects, keeps the longest of their casting durations, and can remove all of them from
 * their targets. It reports success through a flag and an event carrying the current card. Reset
 * empties the list and clears the duration and the flag.
 */
namespace TaltaTix.Hope.MainGameplay.PlayerBattleStates
{
	using System.Collections.Generic;
	using TaltaTix.Hope.MainGameplay.Model;
	using TaltaTix.Hope.MainGameplay.PlayerBattleActions;
	using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
	using TaltaTix.Utilities;
	using TrueSync;

	public class PlayerStateSupport : PlayerBattleState
	{
		public override bool IsPrimaryState { get { return true; } }
		public override PlayerBattleStateTypes StateType { get { return PlayerBattleStateTypes.Support; } }

		private List<CastingStatusEffect> castingEffect = new List<CastingStatusEffect>();
		public FP EffectCastingDuration { get; private set; }
		public bool IsSupportSucceed { get; private set; }
		public event System.Action<PlayerBattleCard> SupportSuccess;

		public PlayerStateSupport(PlayerBattleStateController playerBattleStateController) : base(playerBattleStateController)
		{ }

		protected override void AddActions()
		{
			AddNextAction(new CastingEffect());
			AddNextAction(new CastSupport());
		}
		
		public void AddCastingEffect(CastingStatusEffect effect)
		{
			castingEffect.Add(effect);
			// The duration is divided by 1000 from milliseconds, and only a value longer than the
			// stored one replaces it, so the longest effect decides.
			FP duration = effect.GetCastingDurationMilliseconds() / 1000;
			if(duration > EffectCastingDuration)
			{
				EffectCastingDuration = duration;
			}
		}

		/// <summary>
		/// Each effect is removed from whichever controller its effect type targets. The list
		/// itself stays until Reset clears it.
		/// </summary>
		public void StopCastingEffects()
		{
			foreach (CastingStatusEffect effect in castingEffect)
			{
				Controller.PlayerController controller = effect.CardEffectType.GetTarget(PlayerBattleStateController.PlayerController);
				controller.StatusEffectController.RemoveEffect(effect);
			}
		}

		/// <summary>
		/// The flag is set before listeners receive the current card.
		/// </summary>
		public void OnSupportSuccess()
		{
			IsSupportSucceed = true;
			SupportSuccess.InvokeIfNotNull(CurrentCard);
		}

		protected override void Reset()
		{
			base.Reset();
			castingEffect.Clear();
			EffectCastingDuration = FP.Zero;
			IsSupportSucceed = false;
		}
	}
}
