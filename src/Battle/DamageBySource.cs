/*
 * Keeps one fixed-point damage value per transaction source. A source that was never set reads as
 * zero, so Add on a new source starts from zero. PlayerDamageSources lists Battle and
 * StatusEffect.
 */
namespace TaltaTix.Hope.MainGameplay
{
	using System.Collections.Generic;
	using TrueSync;
	
	public class DamageBySource
	{
		public static readonly BattleTransactionSource[] PlayerDamageSources = new BattleTransactionSource[]
		{
			BattleTransactionSource.Battle,
			BattleTransactionSource.StatusEffect
		};

		Dictionary<BattleTransactionSource, FP> valueDict;

		public DamageBySource()
		{
			valueDict = new Dictionary<BattleTransactionSource, FP>();
		}

		public void Set(BattleTransactionSource source, FP damage)
		{
			valueDict[source] = damage;
		}

		public void Add(BattleTransactionSource source, FP damage)
		{
			valueDict[source] = GetValue(source) + damage;
		}

		public FP GetValue(BattleTransactionSource source)
		{
			FP originalDamage;
			if (!valueDict.TryGetValue(source, out originalDamage))
			{
				originalDamage = FP.Zero;
			}
			return originalDamage;
		}
	}
}
