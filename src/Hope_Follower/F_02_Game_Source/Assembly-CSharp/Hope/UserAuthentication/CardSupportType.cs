/*
 * Lists the support card kinds. Each one ties the string value held by the base string enum to the
 * animation state played for that card, and callers read that state from the public field.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
	/// <summary> Gets all the available Card Support Type. </summary>
	public class CardSupportType : TAStringEnum<CardSupportType>
	{
		public readonly AnimationState AnimationState;
		
		/// <summary>
		/// Protected rather than private, so a derived type can add its own kinds alongside these
		/// static instances.
		/// </summary>
		protected CardSupportType(string value, AnimationState animationState) : base(value) => AnimationState = animationState;
		
		public static readonly CardSupportType Strategize = new CardSupportType("Strategize", AnimationState.Strategize);
		public static readonly CardSupportType FirstAid = new CardSupportType("FirstAid", AnimationState.FirstAid);
		public static readonly CardSupportType Taunt = new CardSupportType("Taunt", AnimationState.Taunt);
		/// <summary>
		/// The value "HealingPotion" maps to AnimationState.Healing, the one entry whose string and
		/// animation names do not match.
		/// </summary>
		public static readonly CardSupportType HealingPotion = new CardSupportType("HealingPotion", AnimationState.Healing);
		public static readonly CardSupportType Determined = new CardSupportType("Determined", AnimationState.Determined);
		public static readonly CardSupportType Sacrifice = new CardSupportType("Sacrifice", AnimationState.Sacrifice);
		public static readonly CardSupportType AllIn = new CardSupportType("AllIn", AnimationState.AllIn);
		public static readonly CardSupportType BarbaricRoar = new CardSupportType("BarbaricRoar", AnimationState.BarbaricRoar);
		public static readonly CardSupportType Sharpen = new CardSupportType("Sharpen", AnimationState.Sharpen);
		public static readonly CardSupportType Swiftness = new CardSupportType("Swiftness", AnimationState.Swiftness);
		public static readonly CardSupportType Fortify = new CardSupportType("Fortify", AnimationState.Fortify);
		public static readonly CardSupportType Focus = new CardSupportType("Focus", AnimationState.Focus);
		public static readonly CardSupportType Guts = new CardSupportType("Guts", AnimationState.Guts);
		public static readonly CardSupportType ShieldBang = new CardSupportType("ShieldBang", AnimationState.ShieldBang);
        public static readonly CardSupportType Soak = new CardSupportType("Soak", AnimationState.Soak);

	}
}
