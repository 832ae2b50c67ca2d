/*
 * Follows the same rules in the same order as Level1, except that an in-range opponent attack is
 * answered with defense two times in three (weights 1, 2, 0). An idle opponent still gets attack
 * or support at 2:1, and each branch ends the frame.
 */
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Battle.AI
{
    public class BehavourLevel2 : BaseBehaviour
    {
        public const int ConfigIndex = 1;

        public BehavourLevel2(BehaviourData data, AIConfig config) : base(data, config) { }

        public override BehaviourLevel Level { get { return BehaviourLevel.Level2; } }


        public override void Process()
        {
            if (!Preprocess())
            {
                return;
            }

            // AI rival defenses or neutral -> Attack
            if (IsOpponentSupporting() || IsOpponentDefending())
            {
                UseAvailableCard(CardType.Attack);
                return;
            }

            // Defend
            if (IsOpponentAttacking())
            {
                UseAvailableCard(CalculateChance(1, 2, 0));
                return;
            }

            // No action -> Try defuse
            if (data.opponentActionTimeout > config.PlayerIdleTimeout)
            {
                UseAvailableCard(CalculateChance(2, 0, 1));
            }
        }
    }
}
