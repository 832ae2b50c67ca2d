/*
 * Holds the attack card values for a given card level. Each property is taken from a single-letter
 * key of the card's raw data through GetCalculatedValue, called from
 * GameDataCard.GetParamsAtLevel. The description tokens {A} to {K} resolve through the same keys,
 * so {A} in a description shows the Damage value for that level.
 */
using System.Collections.Generic;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.UserAuthentication
{
	public class GameDataCardAttackParams : GameDataCardParams
	{
		public FP Damage { get; private set; }
		public FP InterruptEnemyAttackChance { get; private set; }
		public FP BreakDefenseChance { get; private set; }
		public FP EnemyStamina { get; private set; }
		public FP PlayerAttackIncrease { get; private set; }
		public FP PlayerAttackIncreaseDuration { get; private set; }
		public FP BleedingDamage { get; private set; }
		public FP BleedingInterval { get; private set; }
		public FP BleedingDuration { get; private set; }
		public FP EnemyStunDuration { get; private set; }
		public FP SpecialConditionDamage { get; private set; }

		/// <summary>
		/// Keys "a" to "k" map in order to the eleven properties. Changing a letter here also
		/// requires changing any description token that refers to it, or the text and the gameplay
		/// value will diverge.
		/// </summary>
		public override void SetValues(Dictionary<string, string> rawDataDict, int cardLevel)
		{
			Damage = GetCalculatedValue(rawDataDict, "a", cardLevel);
			InterruptEnemyAttackChance = GetCalculatedValue(rawDataDict, "b", cardLevel);
			BreakDefenseChance = GetCalculatedValue(rawDataDict, "c", cardLevel);
			EnemyStamina = GetCalculatedValue(rawDataDict, "d", cardLevel);
			PlayerAttackIncrease = GetCalculatedValue(rawDataDict, "e", cardLevel);
			PlayerAttackIncreaseDuration = GetCalculatedValue(rawDataDict, "f", cardLevel);
			BleedingDamage = GetCalculatedValue(rawDataDict, "g", cardLevel);
			BleedingInterval = GetCalculatedValue(rawDataDict, "h", cardLevel);
			BleedingDuration = GetCalculatedValue(rawDataDict, "i", cardLevel);
			EnemyStunDuration = GetCalculatedValue(rawDataDict, "j", cardLevel);
			SpecialConditionDamage = GetCalculatedValue(rawDataDict, "k", cardLevel);
		}
	}
}
