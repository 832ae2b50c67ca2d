/*
 * Chosen only while the defense animation has not ended; it waits for AnimationEnd, records it in
 * DefenseState and advances, with no setup on start.
 */
using TaltaTix.Hope.Battle;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    public class WaitForDefendAnimationEnd : PlayerBattleAction
    {
        public override bool ShouldPerformAction() => !DefenseState.IsDefenseAnimationEnded;

        public override void OnAnimationEvent(AnimationEvent animationEvent)
        {
            switch (animationEvent.EventType) {
                case AnimationEventType.AnimationEnd:
                    DefenseState.SetDefenseAnimationEnded(true);
                    NextAction();
                    break;
            }
        }

        protected override void OnStart()
        {}
    }
}
