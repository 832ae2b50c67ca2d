using TrueSync;
using UnityEngine;

using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;

namespace TaltaTix.Hope.MainGameplay.Perk
{
	/// <summary>
	/// Handles each of the perk in-game.
	/// </summary>
	public class PlayerPerk
	{
		/// <summary>
		/// The perk controller of the player the perk belongs to
		/// </summary>
		public readonly PlayerPerkController Controller;

		/// <summary>
		/// The equipment giving the perk from
		/// </summary>
		public readonly PlayerEquipment Equipment;

		/// <summary>
		/// Value extracted from the equipment
		/// </summary>
		public readonly FP EquipmentPerkValue;

		/// <summary>
		/// Perk game data
		/// </summary>
		public readonly GameDataEquipmentPerk GameData;

		/// <summary>
		/// The target for checking the condition
		/// </summary>
		public readonly PlayerController ConditionTarget;

		/// <summary>
		/// The target for applying the effect
		/// </summary>
		public readonly PlayerController EffectTarget;

		/// <summary>
		/// GameData must be assigned before Condition and Effect are read, and Controller before
		/// GetTarget, because both properties and GetTarget depend on them.
		/// </summary>
		public PlayerPerk(PlayerPerkController controller, PlayerEquipment equipment, GameDataEquipmentPerk perkData)
		{
			Controller = controller;
			Equipment = equipment;
			GameData = perkData;

			EquipmentPerkValue = Equipment.GetPerkValue(GameData.ID);

			ConditionTarget = GetTarget(Condition.Target);
			EffectTarget = GetTarget(Effect.Target);
		}

		public PlayerController Owner
		{
			get { return Controller.Player;}
		}

		public PerkConditionType Condition
		{
			get { return GameData.PerkCondition; }
		}

		public PerkExpirationType Expiration
		{
			get { return GameData.PerkExpiration; }
		}

		public PerkEffectType Effect
		{
			get { return GameData.PerkEffect; }
		}

		public PerkConditionLogicBase.TriggerType ConditionTrigger
		{
			get { return Condition.ActivationHandler.Trigger; }
		}

		public PerkExpirationLogicBase.TriggerType ExpirationTrigger
		{
			get { return Expiration.ExpirationHandler.Trigger; }
		}

		public PerkEffectBase.ExecutionType EffectExecution
		{
			get { return Effect.EffectHandler.Execution; }
		}

		public bool IsPassive
		{
			get { return Effect.EffectHandler.IsPassive; }
		}

		/// <summary>
		/// Whether the perk expiration logic is active. For perk that's not passive, only when the perk is active,
		/// the perk effect will be applied. Once the expiration logic is triggererd, the active state will become false.
		/// </summary>
		public bool IsActive { get; private set; }

		/// <summary>
		/// Whether the perk has been activated before, including one shot activation case
		/// </summary>
		public bool IsActivated { get; private set; }

		/// <summary>
		/// The time the effect has been activated
		/// </summary>
		public FP ElaspedActiveTime { get; private set; }

		/// <summary>
		/// The status effect just triggered
		/// </summary>
		public StatusEffect TriggeredStatusEffect { get; private set; }

		public void OnStart()
		{
			if (ConditionTrigger == PerkConditionLogicBase.TriggerType.Start)
			{
				if (IsConditionValid())
				{
					Activate();
				}
			}
		}

		public void Update(FP deltaTime)
		{
			if (IsActive)
			{
				// Time grows before the checks below, so a duration expiration sees this frame's
				// delta included.
				ElaspedActiveTime += deltaTime;
			}

			// Activation condition goes before update, to enable trigger condition given from check. Because
			// some trigger would be checking latest frame's values
			if (!IsActive && ConditionTrigger == PerkConditionLogicBase.TriggerType.Update)
			{
				if (IsConditionValid())
				{
					Activate();
				}
			}
			else if (IsActive && ExpirationTrigger == PerkExpirationLogicBase.TriggerType.Update)
			{
				if (IsExpired())
				{
					Deactivate();
				}
			}
		}

		public void OnAttackHitEffect(BattleHitInfo hitInfo, bool isLastHit)
		{
			Debug.Assert(IsActive && (EffectExecution == PerkEffectBase.ExecutionType.OnHit || EffectExecution == PerkEffectBase.ExecutionType.OnGetHit) && Effect.EffectHandler is PerkEffectOnHitBase, "OnAttackHitEffect on unsupported effect type");
			(Effect.EffectHandler as PerkEffectOnHitBase).Execute(this, hitInfo, isLastHit);
		}

		/// <summary>
		/// Activation reacts only to hits dealt and expiration only to hits received, selected by
		/// isGetHit.
		/// </summary>
		public void OnAttackHit(BattleHitInfo hitInfo, bool isLastHit, bool isGetHit)
		{
			// Activation check goes before deactivation check to allow same hit info trigger for both case
			if (!isGetHit && ConditionTrigger == PerkConditionLogicBase.TriggerType.OnHit)
			{
				if (IsConditionValid(hitInfo, isLastHit))
				{
					Activate();
				}
			}

			if (isGetHit && ExpirationTrigger == PerkExpirationLogicBase.TriggerType.OnGetHit)
			{
				if (IsExpired(hitInfo, isLastHit))
				{
					Deactivate();
				}
			}
		}

		public void OnStatusEffect(StatusEffect statusEffect)
		{
			if (ConditionTrigger == PerkConditionLogicBase.TriggerType.StatusEffect && !IsActive)
			{
				if (IsConditionValid(statusEffect))
				{
					// Set before Activate so the triggering effect is already available when the
					// perk is added to the effect target.
					TriggeredStatusEffect = statusEffect;
					Activate();
				}
			}
		}

		/// <summary>
		/// There is no active check here; Activate ignores the call if the perk is already active.
		/// A card start never counts as a successful defense.
		/// </summary>
		public void OnUseCardStart(PlayerBattleCard card)
		{
			if (ConditionTrigger == PerkConditionLogicBase.TriggerType.CardUseStart)
			{
				if (IsConditionValid(card, false))
				{
					Activate();
				}
			}
		}

		public void OnUseCardEnded(PlayerBattleCard card, bool interrupted, bool isSuccessDefense)
		{
			if (!IsActive && ConditionTrigger == PerkConditionLogicBase.TriggerType.CardUseEndedNonInterrupted && !interrupted)
			{
				if (IsConditionValid(card, isSuccessDefense))
				{
					Activate();
				}
			}
			// Expiration check goes after activation check to allow one shot activation and deactivatoin if setup
			else if (IsActive && ShouldCheckCardEndedDeactivation(interrupted))
			{
				if (IsExpired(card))
				{
					Deactivate();
				}
			}
		}

		public bool IsConditionValid()
		{
			return Condition.ActivationHandler.IsConditionValid(this);
		}

		/// <summary>
		/// Deactivating first makes executed effects one-shot: the effect runs once per activation
		/// and needs a new activation to run again.
		/// </summary>
		public void Execute()
		{
			Debug.Assert(IsActive, "Executing perk effect while the perk is not active not allowed");

			Deactivate();
			Effect.EffectHandler.Execute(this);
		}

		public override string ToString()
		{
			return GameData.Name;
		}

		bool IsConditionValid(StatusEffect statusEffect)
		{
			var handler = Condition.ActivationHandler as PerkConditionStatusEffect;
			Debug.Assert(handler != null, "Invalid status effect condition handler type");
			return handler.IsConditionValid(this, statusEffect);
		}

		bool IsConditionValid(PlayerBattleCard card, bool isSuccessDefense)
		{
			var handler = Condition.ActivationHandler as PerkConditionCardUse;
			Debug.Assert(handler != null, "Invalid card usage condition handler type");
			return handler.IsConditionValid(this, card, isSuccessDefense);
		}

		bool IsConditionValid(BattleHitInfo hitInfo, bool isLastHit)
		{
			var handler = Condition.ActivationHandler as PerkConditionOnHitBase;
			Debug.Assert(handler != null, "Invalid on hit condition handler type");
			return handler.IsConditionValid(this, hitInfo, isLastHit);
		}

		bool IsExpired()
		{
			return Expiration.ExpirationHandler.IsExpired(this);
		}

		bool IsExpired(PlayerBattleCard card)
		{
			var handler = Expiration.ExpirationHandler as PerkExpirationCardUseEnd;
			Debug.Assert(handler != null, "Invalid card usage expiration handler type");
			return handler.IsExpired(this, card);
		}

		bool IsExpired(BattleHitInfo hitInfo, bool isLastHit)
		{
			var handler = Expiration.ExpirationHandler as PerkExpirationOnGetHit;
			Debug.Assert(handler != null, "Invalid on get hit expiration handler type");
			return handler.IsExpired(this, hitInfo, isLastHit);
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||: CardUseEnded checks every ending, while
		/// CardUseEndedNonInterrupted checks only endings that were not interrupted.
		/// </summary>
		bool ShouldCheckCardEndedDeactivation(bool interrupted)
		{
			return  ExpirationTrigger == PerkExpirationLogicBase.TriggerType.CardUseEnded
				||  ExpirationTrigger == PerkExpirationLogicBase.TriggerType.CardUseEndedNonInterrupted && !interrupted;
		}

		void Activate()
		{
			// Returning early keeps the effect from being added twice to the target's perk
			// controller.
			if (IsActive)
			{
				// Panick: Make sure never call twice
				return;
			}

			IsActive = true;
			IsActivated = true;
			// Restarting the timer means each activation gets its full duration.
			ElaspedActiveTime = FP.Zero;

			// The perk is registered with the effect target's controller, which may be the enemy
			// rather than the owner.
			EffectTarget.PerkController.AddEffect(this);
		}

		/// <summary>
		/// IsActivated and ElaspedActiveTime are left as they are; the time only stops growing
		/// until the next activation resets it.
		/// </summary>
		void Deactivate()
		{
			IsActive = false;
			TriggeredStatusEffect = null;
		}

		/// <summary>
		/// Target types other than Self and Enemy give a null controller.
		/// </summary>
		PlayerController GetTarget(BattleTargetType targetType)
		{
			PlayerController controller = null;
			switch (targetType)
			{
			case BattleTargetType.Self:
				controller = Controller.Player;
				break;
			case BattleTargetType.Enemy:
				controller = Controller.Player.Other;
				break;
			}

			return controller;
		}
	}
}
