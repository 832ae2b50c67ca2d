/*
 * Chosen while DefenseState reports a repeating defense; starting it just calls
 * DefenseState.EndState(true).
 */
namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public class DefenseRepeating : PlayerBattleAction
    {
        public override bool ShouldPerformAction() => DefenseState.IsDefenseRepeating;

        protected override void OnStart()
        {
            DefenseState.EndState(true);
        }
    }
}
