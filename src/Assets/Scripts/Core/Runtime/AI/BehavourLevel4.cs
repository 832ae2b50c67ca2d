/*
 * The highest level. It ignores the opponent's support and block states and always defends against
 * an in-range attack. It attacks once the opponent has been idle over 15 seconds, and otherwise,
 * past PlayerIdleTimeout, picks support, because the weights 0, 0, 1 give support the whole range.
 */
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Battle.AI
{
    public class BehavourLevel4 : BaseBehaviour
    {
        public const int ConfigIndex = 3;

        public BehavourLevel4(BehaviourData data, AIConfig config) : base(data, config) { }

        public override BehaviourLevel Level { get { return BehaviourLevel.Level4; } }

        public override void Process()
        {
            if (!Preprocess())
            {
                return;
            }

            // Defend
            if (IsOpponentAttacking())
            {
                UseAvailableCard(CardType.Defense);
                return;
            }

            // Attack
            if(data.opponentActionTimeout > 15f)
            {
                UseAvailableCard(CardType.Attack);
                return;
            }

            // No action -> Try defuse
            if (data.opponentActionTimeout > config.PlayerIdleTimeout)
            {
                UseAvailableCard(CalculateChance(0, 0, 1));
            }
        }
    }
}
