/*
 * Names the four timer phases, from pre-battle through overtime to post-battle, numbered 0 to 3.
 */
namespace TaltaTix.Hope.Battle.Timer
{
    public enum BattleTimerStateType
    {
        PreBattle,
        NormalBattle,
        Overtime,
        PostBattle
    }
}
