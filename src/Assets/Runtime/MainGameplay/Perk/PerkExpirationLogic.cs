using Newtonsoft.Json;
using TrueSync;
using UnityEngine;

using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Hope.MainGameplay.Controller;

namespace TaltaTix.Hope.MainGameplay.Perk
{
	/// <summary>
	/// Lists all available logic handler that could be assigned to PerkExpirationType's ExpirationHandler.
	/// 
	/// When adding new logic handler, make sure to update 
	///  - PerkExpirationLogics
	///  - GameDataEquipmentPerk
	///  - JSON file
	///  - SchemaTester/templates/item.template.html (For editor)
	/// </summary>
	public static class PerkExpirationLogics
	{
		public static readonly PerkExpirationNever Never = new PerkExpirationNever();
		public static readonly PerkExpirationImmediate Immediate = new PerkExpirationImmediate();
		public static readonly PerkExpirationConditionFalse ConditionFalse = new PerkExpirationConditionFalse();
		public static readonly PerkExpirationStatusEffect StatusEffect = new PerkExpirationStatusEffect();
		public static readonly PerkExpirationCardUseEnd CardUseEnd = new PerkExpirationCardUseEnd();
		public static readonly PerkExpirationCardUseEndByType CardUseEndByType = new PerkExpirationCardUseEndByType();
		public static readonly PerkExpirationDuration Duration = new PerkExpirationDuration();
		public static readonly PerkExpirationOnGetHit OnGetHit = new PerkExpirationOnGetHit();
		public static readonly PerkExpirationNotOnGroundAndNotAttacking NotOnGround = new PerkExpirationNotOnGroundAndNotAttacking();

		public static readonly PerkExpirationLastAttackDuration LastAttackDuration = new PerkExpirationLastAttackDuration();

	}

	/// <summary>
	/// Base validation logic handler for perk expiration
	/// </summary>
	public abstract class PerkExpirationLogicBase : PerkValidationLogicBase
	{
		public enum TriggerType
		{
			/// <summary>
			/// Do validation on character update
			/// </summary>
			Update,
			/// <summary>
			/// Do validation on attack hit (on target character)
			/// </summary>
			OnGetHit,
			/// <summary>
			/// Do validation when card usage ended
			/// </summary>
			CardUseEnded,
			/// <summary>
			/// Do validation when card usage ended, but only for non interrupted ending
			/// </summary>
			CardUseEndedNonInterrupted,
			/// <summary>
			/// The perk don't have special trigger
			/// </summary>
			None,

		}
			
		public abstract TriggerType Trigger { get; }

		/// <summary>
		/// Validation function for this validation type. 
		/// 
		/// Note: the function could only be called for TriggerType.Update.
		/// </summary>
		/// <param name="perk">the target perk requring validation</param>
		/// <returns></returns>
		public abstract bool IsExpired(PlayerPerk perk);

		protected PerkExpirationLogicBase()
		{
		}

		protected string GetExpirationValue(PlayerPerk perk)
		{
			return perk.GameData.PerkExpirationValue;
		}

		protected FP GetExpirationValueFP(PlayerPerk perk)
		{
			return GetExpirationValue(perk).ToFP();
		}
	}

	/// <summary>
	/// Never get expired
	/// </summary>
	public class PerkExpirationNever : PerkExpirationLogicBase
	{
		public PerkExpirationNever() : base()
		{
		}

		public override TriggerType Trigger
		{
			// PlayerPerk never calls IsExpired for a None trigger, so this perk stays active once
			// activated.
			get	{ return TriggerType.None; }
		}

		public override bool IsExpired(PlayerPerk perk)
		{
			throw new System.NotSupportedException("This expiration logic don't need validation");
		}
	}

	/// <summary>
	/// Expired immediately after acitvation
	/// </summary>
	public class PerkExpirationImmediate : PerkExpirationLogicBase
	{
		public PerkExpirationImmediate() : base()
		{
		}

		public override TriggerType Trigger
		{
			get	{ return TriggerType.Update; }
		}

		/// <summary>
		/// Because activation and expiration are separate branches in PlayerPerk.Update, a perk
		/// activated in one update is deactivated on the next update, not in the same one.
		/// </summary>
		public override bool IsExpired(PlayerPerk perk)
		{
			return true;
		}
	}

	/// <summary>
	/// Expires once the condition become invalid. This should always pair with PerkConditionUpdate type.
	/// </summary>
	public class PerkExpirationConditionFalse : PerkExpirationLogicBase
	{
		public PerkExpirationConditionFalse() : base()
		{
		}

		public override TriggerType Trigger
		{
			get	{ return TriggerType.Update; }
		}

		/// <summary>
		/// The parameterless IsConditionValid throws for condition handlers other than start or
		/// update ones, which is why this must pair with such a condition.
		/// </summary>
		public override bool IsExpired(PlayerPerk perk)
		{
			Debug.Assert(perk.ConditionTrigger == PerkConditionLogicBase.TriggerType.Start || perk.ConditionTrigger == PerkConditionLogicBase.TriggerType.Update);
			return !perk.IsConditionValid();
		}
	}

	/// <summary>
	/// Expired once specific times has elasped after activated
	/// </summary>
	public class PerkExpirationDuration : PerkExpirationLogicBase
	{
		public PerkExpirationDuration() : base()
		{
		}

		public override TriggerType Trigger
		{
			get	{ return TriggerType.Update; }
		}

		/// <summary>
		/// ElaspedActiveTime is reset to zero on activation and grows before this check; with a
		/// value of 3 the perk expires on the first update where at least 3 has accumulated.
		/// </summary>
		public override bool IsExpired(PlayerPerk perk)
		{
			return perk.ElaspedActiveTime >= GetExpirationValueFP(perk);
		}
	}

	/// <summary>
	/// Expired once the status is expired. 
	/// </summary>
	public class PerkExpirationStatusEffect : PerkExpirationLogicBase
	{
		public PerkExpirationStatusEffect() : base()
		{
		}

		public override TriggerType Trigger
		{
			get { return TriggerType.Update; }
		}

		/// <summary>
		/// This checks the condition target, which may differ from the player receiving the effect.
		/// The expiration value is parsed as a StatusEffectType name.
		/// </summary>
		public override bool IsExpired(PlayerPerk perk)
		{
			StatusEffectType type = GetExpirationStatusEffectType(perk);
			return !perk.ConditionTarget.StatusEffectController.HasEffect<StatusEffect>(type);
		}

		protected StatusEffectType GetExpirationStatusEffectType(PlayerPerk perk)
		{
			string typeString = GetExpirationValue(perk);
			return TAStringEnum<StatusEffectType>.FromString(typeString);
		}
	}

	/// <summary>
	/// Expiration by card usage end, either by completion either by interruption
	/// </summary>
	public class PerkExpirationCardUseEnd : PerkExpirationLogicBase
	{
		public PerkExpirationCardUseEnd() : base()
		{
		}

		public override TriggerType Trigger
		{
			get	{ return TriggerType.CardUseEnded; }
		}

		/// <summary>
		/// Card-end expiration needs the card, so only the overload below is usable.
		/// </summary>
		public override bool IsExpired(PlayerPerk perk)
		{
			throw new System.NotSupportedException("This expiration logic don't support this validation type");
		}

		/// <summary>
		/// Whether the ending card matches is decided entirely by the expiration parameters.
		/// </summary>
		public virtual bool IsExpired(PlayerPerk perk, Model.PlayerBattleCard card)
		{
			return perk.Expiration.Parameters.IsCardMatched(card);
		}
	}

	public class PerkExpirationCardUseEndByType : PerkExpirationCardUseEnd
	{
		public PerkExpirationCardUseEndByType() : base()
		{
		}

		/// <summary>
		/// The expiration value is parsed as a CardType name. A null card never matches. The
		/// CardUseEnded trigger is inherited, so interrupted endings count too.
		/// </summary>
		public override bool IsExpired(PlayerPerk perk, Model.PlayerBattleCard card)
		{
			string typeString = GetExpirationValue(perk);
			CardType queryType = TAStringEnum<CardType>.FromString(typeString);
			return card != null && card.GameData.CardType == queryType;
		}
	}

	/// <summary>
	/// Expiration by hit taken
	/// </summary>
	public class PerkExpirationOnGetHit : PerkExpirationLogicBase
	{
		public PerkExpirationOnGetHit() : base()
		{
		}

		public override TriggerType Trigger
		{
			get	{ return TriggerType.OnGetHit; }
		}

		public sealed override bool IsExpired(PlayerPerk perk)
		{
			throw new System.NotSupportedException("This expiration logic don't support this validation type");
		}

		/// <summary>
		/// For multi-hit attacks only the final hit expires the perk, so earlier hits keep it
		/// active.
		/// </summary>
		public virtual bool IsExpired(PlayerPerk perk, BattleHitInfo hitInfo, bool isLastHit)
		{
			return isLastHit;
		}
	}

	public class PerkExpirationNotOnGroundAndNotAttacking : PerkExpirationLogicBase
	{
		public PerkExpirationNotOnGroundAndNotAttacking() : base()
		{
		}

		public override TriggerType Trigger
		{
			get	{ return TriggerType.Update; }
		}

		/// <summary>
		/// Expires once the condition target is not knocked down and the owner is not attacking;
		/// these can be two different players.
		/// </summary>
		public override bool IsExpired(PlayerPerk perk)
		{
			return !perk.ConditionTarget.BattleController.IsKnockedDown
				&& !perk.Owner.PlayerBattleState.IsAttacking;
		}
	}

	public class PerkExpirationLastAttackDuration : PerkExpirationLogicBase
	{
		public PerkExpirationLastAttackDuration() : base()
		{
		}

		public override TriggerType Trigger
		{
			get	{ return TriggerType.Update; }
		}

		/// <summary>
		/// Expired when no uninterrupted attack is recorded, since the elapsed time is meaningless
		/// against the FP.MinValue marker. Example: value 2, GreaterThanOrEqual, attack at 10, now
		/// 12.5 gives elapsed 2.5, so expired.
		/// </summary>
		public override bool IsExpired(PlayerPerk perk)
		{
			FP conditionTime = GetExpirationValueFP(perk);
			FP elaspedTime = perk.Controller.Time - perk.Controller.EffectValues.LastUninterruptedAttackTime;
			return !perk.Controller.EffectValues.IsLastAttackUninterrupted
				|| IsComparisonValid(conditionTime, elaspedTime, perk.Expiration.Parameters);
		}
	}

}
