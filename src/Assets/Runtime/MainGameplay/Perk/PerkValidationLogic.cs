/*
 * Gives perk validation handlers shared comparison helpers. A threshold taken from perk data is
 * checked against an actual measured value, and the perk's validation parameters choose which kind
 * of comparison applies.
 */
using UnityEngine;

using TrueSync;

using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay.Perk
{
	public abstract class PerkValidationLogicBase
	{
		public enum ComparisonType {
			Equal,
			LessThanOrEqual,
			GreaterThanOrEqual,
			GreaterThan,
		}

		protected PerkValidationLogicBase()
		{
		}
		
		protected bool IsComparisonValid(FP conditionValue, FP actualValue, PerkValidationParams parameters)
		{
			// Missing parameters trip the debug assert and then return false, so the condition
			// fails instead of throwing.
			Debug.Assert(parameters != null, "Comparison without valid PerkValidationParams parameters");
			if(parameters == null)
			{
				return false;
			}

			return IsComparisonValid(conditionValue, actualValue, parameters.ComparisonType);
		}

		/// <summary>
		/// The actual value is on the left; with condition 3 and actual 5, GreaterThan and
		/// GreaterThanOrEqual give true, while Equal and LessThanOrEqual give false.
		/// </summary>
		protected bool IsComparisonValid(FP conditionValue, FP actualValue, ComparisonType comparisonType)
		{
			var result = false;
			switch (comparisonType)
			{
			case ComparisonType.Equal:
				result = conditionValue == actualValue;
				break;
			case ComparisonType.GreaterThanOrEqual:
				result = actualValue >= conditionValue;
				break;
			case ComparisonType.GreaterThan:
				result = actualValue > conditionValue;
				break;
			case ComparisonType.LessThanOrEqual:
				result = actualValue <= conditionValue;
				break;
			}
			return result;
		}
	}

}
