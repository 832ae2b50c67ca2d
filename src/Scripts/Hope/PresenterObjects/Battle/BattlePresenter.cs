/*
 * Lists player battle states, with None first at zero, ranging from idle and attack to getting
 * hit.
 */
namespace TaltaTix.Hope.MainGameplay
{
    public enum PlayerBattleStateTypes
    {
        None,
        Idle,
        Attack,
        AttackWhileBlock,
        Defend,
        Support,
        GetHit,
    }
}
