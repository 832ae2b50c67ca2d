// The attack phases as the AI names them: aliases of PlayerStateAttack.AttackPhase.
using TaltaTix.Hope.MainGameplay.PlayerBattleStates;

namespace TaltaTix.Hope.Battle.AI
{
    public static class AttackState
    {
        public static class Phase
        {
            public const PlayerStateAttack.AttackPhase Idle = PlayerStateAttack.AttackPhase.None;
        }
    }
}
