/*
 * Perk effects derive from this class. Each subclass names its ExecutionType; OnActivation effects
 * run through Execute, and every other type counts as passive. Activate and Deactivate forward to
 * empty hooks that stat-changing effects override to apply and undo a modifier. The helpers read
 * the minor effect strings from the perk's game data and parse them to fixed point.
 */
using TaltaTix.Hope.MainGameplay.Extension;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public abstract class PerkEffectBase
    {
        public enum ExecutionType
        {
            OnActivation,
            OnHit,
            OnGetHit,
            StaminaCost,
            None
        }

        public bool IsPassive => Execution != ExecutionType.OnActivation;
        public abstract ExecutionType Execution { get; }

        public void Execute(PlayerPerk perk)
        {
            // The assert only reports; the call still reaches OnExecute, which for the None-typed
            // effects here is the empty default.
            Debug.Assert(Execution != ExecutionType.None, "ExecutionType.None effect execution not allowed");
            OnExecute(perk);
        }

        public void Activate(PlayerPerk perk)
        {
            OnActivated(perk);
        }

        public void Deactivate(PlayerPerk perk)
        {
            OnDeactivated(perk);
        }

        protected virtual void OnActivated(PlayerPerk perk)
        {
        }

        protected virtual void OnDeactivated(PlayerPerk perk)
        {
        }

        protected virtual void OnExecute(PlayerPerk perk)
        {
        }

        protected string GetMinorEffect1(PlayerPerk perk)
        {
            return perk.GameData.MinorEffect1;
        }

        protected FP GetMinorEffect1FP(PlayerPerk perk)
        {
            return GetMinorEffect1(perk).ToFP();
        }

        protected string GetMinorEffect2(PlayerPerk perk)
        {
            return perk.GameData.MinorEffect2;
        }

        protected FP GetMinorEffect2FP(PlayerPerk perk)
        {
            return GetMinorEffect2(perk).ToFP();
        }
    }
}
