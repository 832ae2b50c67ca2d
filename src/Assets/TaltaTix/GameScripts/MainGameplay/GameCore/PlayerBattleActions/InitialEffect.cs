/*
 * Effect action that runs the current card's InitialEffects through the BaseEffectAction flow.
 */
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleActions
{
    // =============================== InitialEffect ===============================

    public class InitialEffect : BaseEffectAction
    {
        protected override ConfiguredCardEffect[] GetEffects() => CurrentCard.ActionsConfig.InitialEffects;
    }
}
