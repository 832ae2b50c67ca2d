/*
 * Defines battle target types with fixed values 0 to 2, and sources that tag battle transactions,
 * such as regen, card use or overtime.
 */
namespace TaltaTix.Hope.MainGameplay
{
    public enum BattleTargetType
    {
        Self = 0,
        Enemy = 1,
        None = 2
    }

    public enum BattleTransactionSource
    {
        None,
        StaminaRegen,
        CardUsage,
        Battle,
        Overtime,
        StatusEffect,
        TournamentSpecialMode
    }
}
