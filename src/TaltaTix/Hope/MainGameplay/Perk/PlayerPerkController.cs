/*
 * Tracks the perks a player's equipment grants during a battle and routes battle events to them.
 * Init builds the owned perks from equipment game data and subscribes to player events. AddEffect
 * queues perks, which ProcessPassivePerks files by execution type and ProcessNonPassivePerks
 * executes once, keeping only the best perk in each perk group. When the applied set changes,
 * UpdateEffectPerks rebuilds the effect lookup and calls Deactivate or Activate on handlers whose
 * perks left or joined it. This player's card-use and attack-hit events are also forwarded to the
 * opponent's controller, so perks conditioned on this player fire on both sides. Update advances a
 * local clock, ticks owned perks and recomputes card stamina-cost reductions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PlayerPerkController
    {
        public readonly PlayerController Player;

        /// <summary>
        /// Every perk built from equipment in Init; these receive ticks and event callbacks whether
        /// or not their effect is currently applied.
        /// </summary>
        private List<PlayerPerk> ownPerks = null;
        /// <summary>
        /// Queue of perks awaiting processing, kept free of duplicates by AddEffect and drained by
        /// the two Process methods.
        /// </summary>
        private List<PlayerPerk> applyingPerks = null;
        /// <summary>
        /// Passive perks currently in effect, grouped by execution type; a type may hold several
        /// perks of one group, and keys are never removed, only their lists emptied.
        /// </summary>
        private Dictionary<PerkEffectBase.ExecutionType, List<PlayerPerk>> appliedPerks = null;
        /// <summary>
        /// Derived from appliedPerks with one perk per perk group; replaced as a whole by
        /// UpdateEffectPerks rather than edited in place.
        /// </summary>
        private Dictionary<PerkEffectBase.ExecutionType, IEnumerable<PlayerPerk>> effectPerks = null;

        /// <summary>
        /// Keeps repeated Init calls from subscribing the attack and status-effect handlers more
        /// than once.
        /// </summary>
        private bool isEventsRegistered;

        public PerkEffectValues EffectValues { get; private set; }
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Battle clock built up by Update and reset by Init; used to stamp the uninterrupted
        /// attack time.
        /// </summary>
        public FP Time { get; private set; }

        public PlayerPerkController(PlayerController player)
        {
            this.Player = player;
            this.EffectValues = new PerkEffectValues();
        }

        /// <summary>
        /// Must run before the asserting public methods; each call rebuilds every list from the
        /// current equipment, so earlier queued or applied perks are dropped.
        /// </summary>
        public void Init()
        {
            this.Player.CardUseStarted += this.OnCardUseStart;
            this.Player.CardUseEnded += this.OnCardUseEnded;

            this.Time = FP.Zero;

            this.ownPerks = new List<PlayerPerk>();
            this.applyingPerks = new List<PlayerPerk>();
            this.appliedPerks = new Dictionary<PerkEffectBase.ExecutionType, List<PlayerPerk>>();
            this.effectPerks = new Dictionary<PerkEffectBase.ExecutionType, IEnumerable<PlayerPerk>>();

            // Each equipment item contributes one PlayerPerk per perk its game data defines.
            foreach (var equipment in this.Player.PlayerBattleData.Equipments.Equipments)
            {
                this.AddPerks(equipment);
            }

            this.EffectValues = new PerkEffectValues();

            if (!this.isEventsRegistered)
            {
                this.Player.PlayerBattleState.AttackState.AttackEnded += this.OnAttackEnded;
                this.Player.PlayerBattleState.AttackInterrupted += this.OnAttackInterrupted;

                this.Player.StatusEffectController.EffectApplied += this.OnStatusEffect;
                // Subscribing to the opponent's controller as well lets owned perks react to
                // statuses applied to either player, which requires Player.Other to be set before
                // Init.
                this.Player.Other.StatusEffectController.EffectApplied += this.OnStatusEffect; ;

                this.isEventsRegistered = true;
            }

            this.IsInitialized = true;
        }

        /// <summary>
        /// Queued perks take effect only on the next ProcessPassivePerks or ProcessNonPassivePerks
        /// call; a perk already queued is ignored.
        /// </summary>
        public void AddEffect(PlayerPerk perk)
        {
            Debug.Assert(this.IsInitialized, "this should not be called when the controller is not initialized");

            if (!this.applyingPerks.Contains(perk))
            {
                this.applyingPerks.Add(perk);
            }
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the type has no entry, including before the
        /// first UpdateEffectPerks, so callers must check.
        /// </summary>
        public IEnumerable<PlayerPerk> GetEffects(PerkEffectBase.ExecutionType executionType)
        {
            Debug.Assert(this.IsInitialized, "this should not be called when the controller is not initialized");

            IEnumerable<PlayerPerk> perks = null;
            this.effectPerks.TryGetValue(executionType, out perks);
            return perks;
        }

        /// <summary>
        /// Returns the first matching perk in the stored order, or null when no None-type perk has
        /// a handler of type T.
        /// </summary>
        public PlayerPerk GetNonExecutableEffect<T>() where T : PerkEffectBase
        {
            Debug.Assert(this.IsInitialized, "this should not be called when the controller is not initialized");

            PlayerPerk returnPerk = null;

            var noneExecutionTypePerks = this.GetEffects(PerkEffectBase.ExecutionType.None);
            if (noneExecutionTypePerks != null)
            {
                foreach (var perk in noneExecutionTypePerks)
                {
                    if (perk.EffectExecution == PerkEffectBase.ExecutionType.None && perk.Effect.EffectHandler is T)
                    {
                        returnPerk = perk;
                        break;
                    }
                }
            }

            return returnPerk;
        }

        /// <summary>
        /// The filter is deferred but runs over the collection captured here, so a later
        /// UpdateEffectPerks, which builds a new dictionary, does not change what it yields; null
        /// when no None-type entry exists.
        /// </summary>
        public IEnumerable<PlayerPerk> GetNonExecutableEffects<T>() where T : PerkEffectBase
        {
            Debug.Assert(this.IsInitialized, "this should not be called when the controller is not initialized");

            var noneExecutionTypePerks = this.GetEffects(PerkEffectBase.ExecutionType.None);
            IEnumerable<PlayerPerk> returnPerks = null;
            if (noneExecutionTypePerks != null)
            {
                returnPerks = noneExecutionTypePerks.Where(perk => perk.Effect.EffectHandler is T);
            }

            return returnPerks;
        }

        /// <summary>
        /// Ignored until Init has run, so the clock and perk timers start only once perks exist.
        /// </summary>
        public void Update(FP deltaTime)
        {
            if (!this.IsInitialized)
            {
                return;
            }

            this.Time += deltaTime;

            foreach (var perk in this.ownPerks)
            {
                perk.Update(deltaTime);
            }

            // Stamina reductions are recomputed every tick rather than on change, so cards follow
            // the applied StaminaCost perks and each perk's current validity.
            this.UpdateCardStaminaCost();
        }

        /// <summary>
        /// Moves queued passive perks into appliedPerks, drops applied perks that are no longer
        /// active, and refreshes the effect lookup only if either step changed something.
        /// </summary>
        public void ProcessPassivePerks()
        {
            if (!this.IsInitialized)
            {
                return;
            }

            bool effectChanged = false;
            foreach (var perk in this.applyingPerks)
            {
                Debug.Assert(perk.IsActive, "Applying expired perk should not happen");
                if (!perk.IsPassive)
                    continue;

                if (!this.appliedPerks.ContainsKey(perk.EffectExecution))
                {
                    this.appliedPerks[perk.EffectExecution] = new List<PlayerPerk>();
                }

                // A perk already applied is not added again, so requeuing an active passive perk
                // does not count as a change.
                if (!this.appliedPerks[perk.EffectExecution].Contains(perk))
                {
                    this.appliedPerks[perk.EffectExecution].Add(perk);
                    effectChanged = true;
                }
            }

            // Only passive perks leave the queue here; non-passive ones stay for
            // ProcessNonPassivePerks, so neither method loses the other's perks.
            this.applyingPerks.RemoveAll(perk => perk.IsPassive);

            foreach (var appliedPerksList in this.appliedPerks)
            {
                // Expired perks leave here, and the resulting change makes UpdateEffectPerks call
                // Deactivate on them.
                int removedCount = appliedPerksList.Value.RemoveAll(perk => !perk.IsActive);
                if (removedCount > 0)
                {
                    effectChanged = true;
                }
            }

            if (effectChanged)
            {
                this.UpdateEffectPerks();
            }
        }

        /// <summary>
        /// Executes queued non-passive perks once each, choosing one perk per group first. Passive
        /// perks still queued take part in that choice and are then skipped, so a group whose best
        /// perk is passive executes nothing here.
        /// </summary>
        public void ProcessNonPassivePerks()
        {
            if (!this.IsInitialized)
            {
                return;
            }

            var nonDuplicatedPerks = this.GetNonDuplicatedPerks(this.applyingPerks);
            foreach (var perk in nonDuplicatedPerks)
            {
                Debug.Assert(perk.IsActive, "Applying expired perk should not happen");
                if (perk.IsPassive)
                    continue;

                perk.Execute();
            }

            // Every non-passive perk leaves the queue, including those that lost the per-group
            // choice, so those never execute.
            this.applyingPerks.RemoveAll(perk => !perk.IsPassive);
        }

        public void OnAttackHit(BattleHitInfo hitInfo, bool isLastHit, PerkEffectBase.ExecutionType executionType)
        {
            this.OnAttackHit(this.Player, hitInfo, isLastHit, executionType);
        }

        /// <summary>
        /// Effect perks of the given type fire only for this player's own attacks; owned perks
        /// whose ConditionTarget is the attacker react on both controllers. For example, when this
        /// player hits, it runs its own perks, then the opponent's controller runs with
        /// sourcePlayer not equal to its Player, so the forwarding stops after one step.
        /// </summary>
        public void OnAttackHit(PlayerController sourcePlayer, BattleHitInfo hitInfo, bool isLastHit, PerkEffectBase.ExecutionType executionType)
        {
            Debug.Assert(this.IsInitialized, "this should not be called when the controller is not initialized");

            if (this.effectPerks.ContainsKey(executionType) && sourcePlayer == this.Player)
            {
                foreach (var perk in this.effectPerks[executionType])
                {
                    perk.OnAttackHitEffect(hitInfo, isLastHit);
                }
            }

            // The same hit reaches perks as an own hit or as a received hit depending on this
            // flag.
            bool isOnGetHit = executionType == PerkEffectBase.ExecutionType.OnGetHit;
            foreach (var perk in this.ownPerks)
            {
                if (perk.ConditionTarget == sourcePlayer)
                {
                    perk.OnAttackHit(hitInfo, isLastHit, isOnGetHit);
                }
            }

            if (sourcePlayer == this.Player)
            {
                // Relies on the opponent's controller being initialized, since the forwarded call
                // asserts it.
                this.Player.Other.PerkController.OnAttackHit(sourcePlayer, hitInfo, isLastHit, executionType);
            }
        }

        /// <summary>
        /// Runs for statuses applied to either player, because Init subscribes it on both
        /// status-effect controllers.
        /// </summary>
        public void OnStatusEffect(StatusEffect statusEffect)
        {
            Debug.Assert(this.IsInitialized, "this should not be called when the controller is not initialized");

            foreach (var perk in this.ownPerks)
            {
                perk.OnStatusEffect(statusEffect);
            }
        }

        public void OnCardUseStart(PlayerBattleCard card)
        {
            this.OnCardUseStart(this.Player, card);
        }

        /// <summary>
        /// Same pattern as OnAttackHit: owned perks whose ConditionTarget matches the card user
        /// react, and the event is forwarded once to the opponent.
        /// </summary>
        public void OnCardUseStart(PlayerController sourcePlayer, PlayerBattleCard card)
        {
            Debug.Assert(this.IsInitialized, "this should not be called when the controller is not initialized");

            foreach (var perk in this.ownPerks)
            {
                if (perk.ConditionTarget == sourcePlayer)
                {
                    perk.OnUseCardStart(card);
                }
            }

            if (sourcePlayer == this.Player)
            {
                this.Player.Other.PerkController.OnCardUseStart(sourcePlayer, card);
            }
        }

        /// <summary>
        /// Forwarded like OnCardUseStart, so both controllers see every card use that ends.
        /// </summary>
        public void OnCardUseEnded(PlayerController sourcePlayer, PlayerBattleCard card, bool interrupted, bool isSuccessDefense)
        {
            Debug.Assert(this.IsInitialized, "this should not be called when the controller is not initialized");

            foreach (var perk in this.ownPerks)
            {
                if (perk.ConditionTarget == sourcePlayer)
                {
                    perk.OnUseCardEnded(card, interrupted, isSuccessDefense);
                }
            }

            if (sourcePlayer == this.Player)
            {
                this.Player.Other.PerkController.OnCardUseEnded(sourcePlayer, card, interrupted, isSuccessDefense);
            }
        }

        /// <summary>
        /// Calls OnStart on every owned perk, whether or not its effect has been applied.
        /// </summary>
        public void OnStart()
        {
            Debug.Assert(this.IsInitialized, "this should not be called when the controller is not initialized");
            foreach (var perk in this.ownPerks)
            {
                perk.OnStart();
            }
        }

        private void OnCardUseEnded(PlayerBattleCard card, bool interrupted, bool isSuccessDefense)
        {
            this.OnCardUseEnded(this.Player, card, interrupted, isSuccessDefense);
        }

        /// <summary>
        /// Perk definitions come from the shared game data instance, looked up by this equipment's
        /// game data.
        /// </summary>
        private void AddPerks(PlayerEquipment equipment)
        {
            var gamedataPerks = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetAllGameDataEquipmentPerks(equipment.GetGameData());
            foreach (var gamedataPerk in gamedataPerks)
            {
                this.ownPerks.Add(new PlayerPerk(this, equipment, gamedataPerk));
            }
        }

        /// <summary>
        /// Rebuilds effectPerks and compares it with the previous lookup per type. For example, if
        /// type X held A and now holds B from the same group, A is deactivated and B activated.
        /// Because appliedPerks keys are never removed, a type emptied since last time is still
        /// visited, so its perks are deactivated. All deactivations run before activations, so a
        /// replaced handler is switched off before its successor switches on.
        /// </summary>
        private void UpdateEffectPerks()
        {
            var prevObtainedPerkDict = this.effectPerks;
            this.effectPerks = new Dictionary<PerkEffectBase.ExecutionType, IEnumerable<PlayerPerk>>();

            var activatedPerks = new List<PlayerPerk>();
            var deactivatedPerks = new List<PlayerPerk>();
            foreach (var appliedPerksList in this.appliedPerks)
            {
                this.effectPerks[appliedPerksList.Key] = this.GetNonDuplicatedPerks(appliedPerksList.Value);

                if (prevObtainedPerkDict.ContainsKey(appliedPerksList.Key))
                {
                    activatedPerks.AddRange(this.effectPerks[appliedPerksList.Key].Except(prevObtainedPerkDict[appliedPerksList.Key]));
                    deactivatedPerks.AddRange(prevObtainedPerkDict[appliedPerksList.Key].Except(this.effectPerks[appliedPerksList.Key]));
                }
                else
                {
                    activatedPerks.AddRange(this.effectPerks[appliedPerksList.Key]);
                }
            }

            foreach (var perk in deactivatedPerks)
            {
                perk.Effect.EffectHandler.Deactivate(perk);
            }

            foreach (var perk in activatedPerks)
            {
                perk.Effect.EffectHandler.Activate(perk);
            }
        }

        private void OnAttackEnded()
        {
            this.EffectValues.SetUninterruptedAttackTime(this.Time);
        }

        private void OnAttackInterrupted()
        {
            this.EffectValues.ResetUninterruptedAttackTime();
        }

        private void UpdateCardStaminaCost()
        {
            foreach (var card in this.Player.PlayerBattleData.Cards)
            {
                this.UpdateCardStaminaCost(card);
            }
        }

        /// <summary>
        /// Skips the card held in NextCard, leaving its last modification unchanged. Until any
        /// StaminaCost perk has been applied, no card is touched at all. The candidates come from
        /// appliedPerks, not the per-group lookup, so every applied StaminaCost perk competes and
        /// only the best valid one counts; reductions never stack.
        /// </summary>
        private void UpdateCardStaminaCost(PlayerBattleCard card)
        {
            if (card == this.Player.PlayerBattleState.NextCard || !this.appliedPerks.ContainsKey(PerkEffectBase.ExecutionType.StaminaCost))
            {
                return;
            }

            PlayerPerk maxPerk = null;
            foreach (var perk in this.appliedPerks[PerkEffectBase.ExecutionType.StaminaCost])
            {
                var reducePerk = perk.Effect.EffectHandler as PerkEffectStaminaCostReduce;
                if (reducePerk == null)
                {
                    continue;
                }

                if (reducePerk.IsValid(perk, card))
                {
                    if (maxPerk != null)
                    {
                        // Game data settles which of two valid perks wins; the current best is
                        // replaced only when the new perk is the one returned.
                        var maxPerkKeyPair = GameDataEquipmentPerk.GetBetterPerk(perk.Equipment, perk.GameData, maxPerk.Equipment, maxPerk.GameData);
                        if (maxPerkKeyPair.Key == perk.Equipment && maxPerkKeyPair.Value == perk.GameData)
                        {
                            maxPerk = perk;
                        }
                    }
                    else
                    {
                        maxPerk = perk;
                    }
                }
            }

            // Zero when no valid perk exists, which clears any reduction an earlier tick set on
            // this card.
            int maxPerkReduce = 0;
            if (maxPerk != null)
            {
                maxPerkReduce = (maxPerk.Effect.EffectHandler as PerkEffectStaminaCostReduce).GetStaminaReduction(maxPerk).AsInt();
            }

            // The reduction, converted to an int, is stored as a negative modification; a
            // reduction of 3 gives -3.
            card.SetPerkStaminaModification(-maxPerkReduce);
        }

        /// <summary>
        /// Formats each type as "Type: perk,perk" on its own line, or "&lt;empty&gt;" for null or
        /// empty input.
        /// </summary>
        private string GetPerkDictAsString(Dictionary<PerkEffectBase.ExecutionType, IEnumerable<PlayerPerk>> perks)
        {
            string str = "<empty>";
            if (perks != null && perks.Count() > 0)
            {
                str = System.Environment.NewLine + string.Join(System.Environment.NewLine, perks.Select(p => p.Key.ToString() + ": " + this.GetPerkListAsString(p.Value)).ToArray());
            }

            return str;
        }

        private string GetPerkListAsString(IEnumerable<PlayerPerk> perks)
        {
            string str = "<empty>";
            if (perks != null && perks.Count() > 0)
            {
                str = string.Join(",", perks.Select(p => p.ToString()).ToArray());
            }

            return str;
        }

        /// <summary>
        /// Keeps one perk per PerkGroup, settling collisions with GetBetterPerk. For example, A and
        /// B in group g and C in group h give {better of A and B, C}.
        /// </summary>
        private IEnumerable<PlayerPerk> GetNonDuplicatedPerks(IEnumerable<PlayerPerk> perks)
        {
            var dict = new Dictionary<string, PlayerPerk>();
            foreach (var perk in perks)
            {
                if (!dict.ContainsKey(perk.GameData.PerkGroup))
                {
                    dict[perk.GameData.PerkGroup] = perk;
                }
                else
                {
                    var priorPerk = dict[perk.GameData.PerkGroup];
                    dict[perk.GameData.PerkGroup] = this.GetBetterPerk(perk, priorPerk);
                }
            }

            return dict.Values;
        }

        /// <summary>
        /// Keeps perk1 unless the game data comparison returns perk2's equipment and game data
        /// together, so any other result favors perk1.
        /// </summary>
        private PlayerPerk GetBetterPerk(PlayerPerk perk1, PlayerPerk perk2)
        {
            PlayerPerk betterPerk = perk1;
            var keyPair = GameDataEquipmentPerk.GetBetterPerk(perk1.Equipment, perk1.GameData, perk2.Equipment, perk2.GameData);
            if (keyPair.Key == perk2.Equipment && keyPair.Value == perk2.GameData)
            {
                betterPerk = perk2;
            }

            return betterPerk;
        }
    }
}
