/*
 * Defines the string-valued purchase criteria, plus validators for four of them that report the
 * criterion string they handle through CriterionType. Each of these four validators returns true
 * for any product and criterion, so none of these criteria can make a product invalid through
 * them.
 */
using TaltaTix.Store;
using TaltaTix.Store.Model;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Purchase
{
    /// <summary>
    /// String enum in which each instance wraps the string that a validator reports as its
    /// CriterionType.
    /// </summary>
    public class Criteria : TAStringEnum<Criteria>
    {
        protected Criteria(string value)
            : base(value)
        {

        }

        public static readonly Criteria ReachRank = new Criteria("reach_pvp_rank");

        public static readonly Criteria ReachLevel = new Criteria("reach_level");

        /// <summary>
        /// The validator for this criterion is defined separately, in WinStreakCriterionValidator.
        /// </summary>
        public static readonly Criteria WinStreak = new Criteria("win_streak");

        public static readonly Criteria LoseStreak = new Criteria("lose_streak");

        public static readonly Criteria HaveSpecificCard = new Criteria("have_specific_card");
    }

    /// <summary>
    /// Reports the "have_specific_card" criterion and accepts every product without reading the
    /// criterion.
    /// </summary>
    public class HadSpecificCardCriterionValidator : CriterionValidator
    {
        public override string CriterionType
        {
            get { return Criteria.HaveSpecificCard.Value; }
        }

        public override bool IsValid(GameProduct gameProduct, Criterion criterion)
        {
            return true;
        }
    }

    public class LoseStreakCriterionValidator : CriterionValidator
    {
        public override string CriterionType
        {
            get { return Criteria.LoseStreak.Value; }
        }

        public override bool IsValid(GameProduct gameProduct, Criterion criterion)
        {
            return true;
        }
    }

    public class ReachLevelCriterionValidator : CriterionValidator
    {
        public override string CriterionType
        {
            get { return Criteria.ReachLevel.Value; }
        }

        public override bool IsValid(GameProduct gameProduct, Criterion criterion)
        {
            return true;
        }
    }

    public class ReachRankCriterionValidator : CriterionValidator
    {
        public override string CriterionType
        {
            get { return Criteria.ReachRank.Value; }
        }

        public override bool IsValid(GameProduct gameProduct, Criterion criterion)
        {
            return true;
        }
    }
}
