/*
 * Names two condition timings, OnPrepareAttack and OnHit, with values 0 and 1.
 */
namespace TaltaTix.Hope.UserAuthentication
{
    public enum ConditionTimeType
    {
        OnPrepareAttack,
        OnHit
    }
}
