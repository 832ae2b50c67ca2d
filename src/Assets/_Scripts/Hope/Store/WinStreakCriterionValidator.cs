/*
 * Validator for the "win_streak" criterion that accepts every product and criterion by returning
 * true without inspecting either argument.
 */
using TaltaTix.Store;
using TaltaTix.Store.Model;

namespace TaltaTix.Hope.Purchase
{
    public class WinStreakCriterionValidator : CriterionValidator
    {
        public override string CriterionType
        {
            get { return Criteria.WinStreak.Value; }
        }

        public override bool IsValid(GameProduct gameProduct, Criterion criterion)
        {
            return true;
        }
    }
}
