/*
 * Follows the Level1 rules with heavier weights. An in-range opponent attack gets defense four
 * times in five. An opponent idle past PlayerIdleTimeout gets support four times in five instead
 * of mostly attack.
 */
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Battle.AI
{
    public class BehavourLevel3 : BaseBehaviour
    {
        public const int ConfigIndex = 2;

        public BehavourLevel3(BehaviourData data, AIConfig config) : base(data, config) { }

        public override BehaviourLevel Level { get { return BehaviourLevel.Level3; } }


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
                UseAvailableCard(CalculateChance(1, 4, 0));
                return;
            }

            // No action -> Try defuse
            if (data.opponentActionTimeout > config.PlayerIdleTimeout)
            {
                UseAvailableCard(CalculateChance(1, 0, 4));
            }
        }
    }
}
