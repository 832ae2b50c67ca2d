/*
 * Base for checks deciding whether a game product meets a criterion, identified by a type string.
 */
using TaltaTix.Store.Model;
using TaltaTix.Utilities;

namespace TaltaTix.Store
{
	public abstract class CriterionValidator
	{
		public abstract string CriterionType { get; }
		public abstract bool IsValid(GameProduct gameProduct, Criterion criterion);
	}
}
