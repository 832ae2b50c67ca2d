using System.Linq
	;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using Newtonsoft.Json;
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Hope.MainGameplay.Controller;

namespace TaltaTix.Hope.MainGameplay.Perk
{
	/// <summary>
	/// Lists all available logic handler that could be assigned to PerkConditionType's ConditionHandler.
	/// 
	/// When adding new logic handler, make sure to update 
	///  - PerkConditionLogics
	///  - GameDataEquipmentPerk
	///  - JSON file
	///  - SchemaTester/templates/item.template.html (For editor)
	/// </summary>
	public static class PerkConditionLogics
	{
		/// <summary>
		/// One instance of each handler is shared by every perk that references it, so any per-perk
		/// state belongs on the PlayerPerk and not in handler fields.
		/// </summary>
		public static readonly PerkConditionOnStart OnStart = new PerkConditionOnStart();
		public static readonly PerkConditionHealthWatermark HealthWatermark = new PerkConditionHealthWatermark();

		public static readonly PerkConditionStatusEffect StatusEffect = new PerkConditionStatusEffect();
		public static readonly PerkConditionCardUseStart CardUseStart = new PerkConditionCardUseStart();

		public static readonly PerkConditionOnHitCounter OnHitCounter = new PerkConditionOnHitCounter();
		public static readonly PerkConditionOnHit OnHit = new PerkConditionOnHit();
		/// <summary>
		/// These four are exposed through the PerkConditionUpdate base type, so callers only see
		/// the update-style validation surface.
		/// </summary>
		public static readonly PerkConditionUpdate OnGround = new PerkConditionOnGround();
		public static readonly PerkConditionUpdate OnAir = new PerkConditionOnAir();
		public static readonly PerkConditionUpdate Blocking = new PerkConditionBlocking();
		public static readonly PerkConditionUpdate KnockedDown = new PerkConditionKnockedDown();
	}

	/// <summary>
	/// Base validation logic handler for perk conditions
	/// </summary>
	public abstract class PerkConditionLogicBase : PerkValidationLogicBase
	{

		/// <summary>
		/// PlayerPerk routes each event only to perks whose handler reports the matching trigger,
		/// so a handler must report the trigger whose overload it implements.
		/// </summary>
		public enum TriggerType
		{
			/// <summary>
			/// Do activation validation on perk initialization
			/// </summary>
			OnStart,
			/// <summary>
			/// Do activation validation on player update
			/// </summary>
			Update,
			/// <summary>
			/// Do activation validation on each status effect triggered
			/// </summary>
			StatusEffect,
			/// <summary>
			/// Do activation validation when player use a card successfully
			/// </summary>
			CardUseStart,
			/// <summary>
			/// Do activation validation when card usage ended by player success defense
			/// </summary>
			CardUseEndedNonInterrupted,
			/// <summary>
			/// Do activation validation on each attack hit
			/// </summary>
			OnHit,
			/// <summary>
			/// No activation validation needed
			/// </summary>
			None
		}

		public abstract TriggerType Trigger { get; }

		protected PerkConditionLogicBase()
		{
		}

		/// <summary>
		/// Validation function for this validation type. 
		/// 
		/// Note: the function could only be called for TriggerType.OnStart and TriggerType.Update. 
		/// For other triggering situation, use the overloaded version.
		/// </summary>
		/// <param name="perk">the target perk requring validation</param>
		/// <returns></returns>
		public virtual bool IsConditionValid(PlayerPerk perk)
		{
			// Handlers with event-specific triggers keep this default, so calling the
			// parameterless check on them fails loudly instead of returning a wrong answer.
			throw new System.NotSupportedException("Special condition validation must use dedicated handler base");
		}

	}
}
