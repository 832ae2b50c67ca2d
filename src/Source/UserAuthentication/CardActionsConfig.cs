/*
 * Turns JSON card-action configuration into typed game data. Newtonsoft fills the mapped fields,
 * then an OnDeserialized callback parses the raw comma- and semicolon-separated strings into
 * arrays of get-hit types, distance ratios and configured effects. The TAStringEnum subclasses map
 * config text to shared static instances that carry animation states, hit strengths, target sides
 * or status-effect factories. A ConfiguredCardEffect is built from text like "type;param;param",
 * and each parameter's delegate sets expiration triggers during construction. Apply later picks
 * the caster or the opponent and passes the effect to that player's StatusEffectController.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;
using AnimationState = TaltaTix.Hope.Battle.AnimationState;

namespace TaltaTix.Hope.UserAuthentication
{
    /// <summary>
    /// Holds one card's action settings as read from JSON: attack, defense, support and get-hit
    /// attributes, plus effect and distance strings that OnDeserialized converts into the typed
    /// array properties below.
    /// </summary>
    public class CardActionsConfig
    {
        #region Game parameters

        // [Attack]
        [JsonProperty("walk_toward_enemy")]
        public readonly bool WalkTowardEnemy;

        /// <summary>
        /// Resolved to one of the static CardAttackType instances by the string key in the JSON, so
        /// it carries that attack's AnimationState and AttackWhileBlocking flag.
        /// </summary>
        [JsonProperty("attack_type")]
        public readonly CardAttackType AttackType;

        /// <summary>
        /// Alternate attack, used together with SpecialAttackCondition and the separate special
        /// get-hit list.
        /// </summary>
        [JsonProperty("special_attack_type")]
        public readonly CardAttackType SpecialAttackType;

        [JsonProperty("special_attack_condition")]
        public readonly CardSpecialAttackConditionType SpecialAttackCondition;

        /// <summary>
        /// Uses the same defense categories as DefenseCategory (dodge, block, parry, step_back), so
        /// an attack can be matched against a defender's category.
        /// </summary>
        [JsonProperty("ignore_defense_type")]
        public readonly CardDefenseCategory IgnoringDefense;

        [JsonProperty("break_defense_type")]
        public readonly CardDefenseCategory BreakingDefense;

        [JsonProperty("dodgeable")]
        public readonly bool Dodgeable;

        [JsonProperty("stoppable")]
        public readonly bool Stoppable;

        [JsonProperty("interrupt_attack_type")]
        public readonly bool InterruptAttack;


        // [Defense]
        [JsonProperty("defense_type")]
        public readonly CardDefenseType DefenseType;

        /// <summary>
        /// Category of this card's own defense, in the vocabulary that IgnoringDefense and
        /// BreakingDefense use on the attacking side.
        /// </summary>
        [JsonProperty("defense_category")]
        public readonly CardDefenseCategory DefenseCategory;

        [JsonProperty("counter_attack_type")]
        public readonly CardAttackType CounterAttackType;

        // This property is configured later
        public CardGetHitType CounterGetHitType;

        /// <summary>
        /// Nullable, so a missing or null JSON value leaves it null rather than a default
        /// direction.
        /// </summary>
        [JsonProperty("offbalance_direction")]
        public readonly HitDirection? OffBalanceDirection;


        // [Support]
        [JsonProperty("support_type")]
        public readonly CardSupportType SupportType;

        // [Get Hit]
        [JsonProperty("get_hit_type")]
        private string getHitTypesString;

        // [Special Get Hit]
        [JsonProperty("special_get_hit_type")]
        private string specialGetHitTypesString;



        #endregion


        // Settings
        [JsonProperty("id")]
        public readonly string GameDataID;

        [JsonProperty("param_1")]
        public readonly string Param1;

        [JsonProperty("param_2")]
        public readonly string Param2;

        [JsonProperty("cancel_allowed")]
        public readonly bool CancelAllowed;

        /// <summary>
        /// Single effect string of the form "type;param;param"; parsed into InitialEffects.
        /// </summary>
        [JsonProperty("initial_effect")]
        private readonly string initialEffect;

        /// <summary>
        /// Two post-action effect columns, merged into one PostActionEffects array in that order.
        /// </summary>
        [JsonProperty("post_action_effects1")]
        private readonly string postActionEffects1;

        [JsonProperty("post_action_effects2")]
        private readonly string postActionEffects2;

        [JsonProperty("on_hit_effect")]
        private readonly string onHitEffect;

        /// <summary>
        /// Comma-separated fixed-point numbers such as "0.5,1"; parsed into GetHitDistanceRatios.
        /// </summary>
        [JsonProperty("get_hit_distance")]
        private readonly string getHitDistanceRatiosString;

        /// <summary>
        /// Filled only by OnDeserialized; the setters are private, so these arrays are fixed once
        /// deserialization finishes.
        /// </summary>
        public CardGetHitType[] GetHitTypes { get; private set; }
        public CardGetHitType[] SpecialGetHitTypes { get; private set; }
        public ConfiguredCardEffect[] InitialEffects { get; private set; }
        public ConfiguredCardEffect[] PostActionEffects { get; private set; }
        public ConfiguredCardEffect[] OnHitEffects { get; private set; }
        /// <summary>
        /// Stays null, not empty, when the distance string is null or empty, because it is only
        /// assigned inside that check; callers must handle null.
        /// </summary>
        public FP[] GetHitDistanceRatios { get; private set; }

        /// <summary>
        /// Runs after the JSON fields are populated. It converts each raw string into its typed
        /// array and then defaults CounterGetHitType from the parsed get-hit list. That last step
        /// has to come after GetHitTypes is built.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            InitialEffects = GetEffects(new string[] { initialEffect });
            // Merges both post-action columns into one array; for example, "heal" and an empty
            // second column give a single heal effect.
            PostActionEffects = GetEffects(new string[] { postActionEffects1, postActionEffects2 });
            OnHitEffects = GetEffects(new string[] { onHitEffect });

            if (!string.IsNullOrEmpty(getHitDistanceRatiosString))
            {
                var result = new List<FP>();
                // The split keeps empty entries, so the check below skips them. For example,
                // "0.5,,1" yields two ratios, 0.5 and 1, after trimming.
                var points = getHitDistanceRatiosString.Split(',');
                foreach (var point in points)
                {
                    if (!string.IsNullOrEmpty(point))
                        result.Add(point.Trim().ToFP());
                }
                GetHitDistanceRatios = result.ToArray();
            }

            // CreateGetHitTypes trims its argument directly, so both get-hit strings must be
            // non-null at this point. An empty string gives an empty array.
            GetHitTypes = CreateGetHitTypes(getHitTypesString);
            SpecialGetHitTypes = CreateGetHitTypes(specialGetHitTypesString);

            // CounterGetHitType defaults to the first listed get-hit type, but only when at least
            // one parsed. It stays public and writable so it can be set afterwards, and otherwise
            // keeps its default.
            if (GetHitTypes.Length > 0)
                CounterGetHitType = GetHitTypes[0];
        }


        /// <summary>
        /// Builds one ConfiguredCardEffect per non-empty string and keeps the input order. Null or
        /// empty slots are dropped, so an unused column adds nothing and the result may be empty.
        /// </summary>
        private ConfiguredCardEffect[] GetEffects(params string[] effectStrings)
        {
            var result = new List<ConfiguredCardEffect>();
            foreach (var str in effectStrings)
            {
                if (!string.IsNullOrEmpty(str))
                    result.Add(ConfiguredCardEffect.Create(str));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Splits a comma list, drops empty entries, and looks up each trimmed token as a
        /// CardGetHitType. Tokens that FromString does not resolve are skipped without error. For
        /// example, "light, heavy," gives [Light, Heavy].
        /// </summary>
        private CardGetHitType[] CreateGetHitTypes(string getHitTypesString)
        {
            var result = new List<CardGetHitType>();
            var hitTypesSplit = getHitTypesString.Trim().Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var getHitTypeString in hitTypesSplit)
            {
                var getHitType = TAStringEnum<CardGetHitType>.FromString(getHitTypeString.Trim());
                if (getHitType != null)
                    result.Add(getHitType);
            }

            return result.ToArray();
        }
    }

    /// <summary>
    /// Parameter tokens that may follow the effect type in an effect string. Each token carries a
    /// delegate that modifies the ConfiguredCardEffect being constructed.
    /// </summary>
    public class CardEffectParameter : TAStringEnum<CardEffectParameter>
    {
        /// <summary>
        /// Invoked by the ConfiguredCardEffect constructor with the effect under construction. It
        /// must run before that constructor sets its initialized flag.
        /// </summary>
        public readonly System.Action<ConfiguredCardEffect> UpdateConfig;

        private CardEffectParameter(string value, System.Action<ConfiguredCardEffect> configHandler)
            : base(value)
        {
            this.UpdateConfig = configHandler;
        }

        /// <summary>
        /// The "gethit" token adds the GetHit expiration trigger; the tokens below do the same for
        /// Attack, Duration and CardEnd.
        /// </summary>
        public static CardEffectParameter expireOnGetHit = new CardEffectParameter(
            "gethit",
            config => config.AddExpirationTrigger(
                MainGameplay.PlayerStatusEffect.StatusEffectExpirationTrigger.GetHit));

        public static CardEffectParameter expireOnAttack = new CardEffectParameter(
            "attack",
            config => config.AddExpirationTrigger(
                MainGameplay.PlayerStatusEffect.StatusEffectExpirationTrigger.Attack));

        public static CardEffectParameter expireOnDuration = new CardEffectParameter(
            "duration",
            config => config.AddExpirationTrigger(
                MainGameplay.PlayerStatusEffect.StatusEffectExpirationTrigger.Duration));

        public static CardEffectParameter expireOnCardEnd = new CardEffectParameter(
            "cardend",
            config => config.AddExpirationTrigger(
                MainGameplay.PlayerStatusEffect.StatusEffectExpirationTrigger.CardEnd));
    }

    /// <summary>
    /// An effect type plus the expiration triggers collected from its parameter tokens. It is built
    /// from config text and applied to a player when the card resolves.
    /// </summary>
    public class ConfiguredCardEffect
    {
        public readonly CardEffectType CardEffectType;
        /// <summary>
        /// Set to true as the last step of construction; AddExpirationTrigger checks it, so
        /// triggers belong only to the constructor phase.
        /// </summary>
        private readonly bool initialized;

        public ConfiguredCardEffect(CardEffectType effectType, params CardEffectParameter[] parameters)
        {
            this.CardEffectType = effectType;

            // Each parameter calls back into AddExpirationTrigger on this instance. This loop must
            // run before initialized is set, or every call would trip the assertion.
            foreach (var param in parameters)
                param.UpdateConfig(this);

            this.initialized = true;
        }

        /// <summary>
        /// Accumulates trigger flags with bitwise OR, starting from the enum's default value. A
        /// duplicate token such as "duration;duration" therefore has no extra effect.
        /// </summary>
        public MainGameplay.PlayerStatusEffect.StatusEffectExpirationTrigger ExpirationTriggers { get; private set; }

        /// <summary>
        /// Parses "type;param;param…". The first segment is the effect type and the rest are
        /// parameter tokens. For example, "enemy_stun;gethit;duration" gives EnemyStun with the
        /// GetHit and Duration triggers combined.
        /// </summary>
        public static ConfiguredCardEffect Create(string data)
        {
            var splits = data.Split(';');
            Debug.AssertFormat(splits.Length > 0, "Invalid card effect data: {0}", data);

            var effectType = TAStringEnum<CardEffectType>.FromString(splits[0].Trim());

            var parameters = new List<CardEffectParameter>();
            for (var i = 1; i < splits.Length; i++)
            {
                // Unrecognised parameter tokens are silently dropped rather than rejected.
                var parameter = TAStringEnum<CardEffectParameter>.FromString(splits[i].Trim());
                if (parameter != null)
                    parameters.Add(parameter);
            }

            return new ConfiguredCardEffect(effectType, parameters.ToArray());
        }


        public void AddExpirationTrigger(MainGameplay.PlayerStatusEffect.StatusEffectExpirationTrigger trigger)
        {
            // Unity's Debug.Assert only reports and does not stop execution, so the trigger is
            // still OR-ed in after a failed check.
            Debug.Assert(!this.initialized, "Modification after initialized not allowed");
            this.ExpirationTriggers |= trigger;
        }

        /// <summary>
        /// Resolves the receiving player through the effect type's target side, then hands the card
        /// and this configuration to that player's StatusEffectController. The returned status
        /// effect comes from that controller.
        /// </summary>
        public MainGameplay.PlayerStatusEffect.StatusEffect Apply(MainGameplay.Controller.PlayerController caster, MainGameplay.Model.PlayerBattleCard card)
        {
            // For Self effects this is the caster; for any other target it is caster.Other.
            var target = this.CardEffectType.GetTarget(caster);
            return target.StatusEffectController.ApplyEffect(card, this);
        }
    }

    /// <summary>
    /// Attack names from card config, each bound to the AnimationState it plays. Lookups go through
    /// TAStringEnum by the exact string passed to each constructor.
    /// </summary>
    public class CardAttackType : TAStringEnum<CardAttackType>
    {
        public readonly AnimationState AnimationState;
        /// <summary>
        /// Only Poke passes true here; every other attack uses the default of false.
        /// </summary>
        public readonly bool AttackWhileBlocking;

        protected CardAttackType(string value, AnimationState animationState, bool attackWhileBlock = false) : base(value) 
        {
            this.AnimationState = animationState;
            this.AttackWhileBlocking = attackWhileBlock;
        }

        public static readonly CardAttackType Flurry = new CardAttackType("Flurry", AnimationState.Flurry);

        public static readonly CardAttackType FrontKick = new CardAttackType("FrontKick", AnimationState.FrontKick);
        public static readonly CardAttackType FullSlow = new CardAttackType("FullSlow", AnimationState.FullSlow);
        public static readonly CardAttackType HeavyStrike = new CardAttackType("HeavyStrike", AnimationState.HeavyStrike);
        public static readonly CardAttackType LeapStrike = new CardAttackType("LeapStrike", AnimationState.LeapStrike);
        public static readonly CardAttackType Strike = new CardAttackType("Strike", AnimationState.Strike);
        public static readonly CardAttackType InsertStrike = new CardAttackType("InsertStrike", AnimationState.InsertStrike);
        public static readonly CardAttackType Blowback = new CardAttackType("Blowback", AnimationState.BlowBack);
        public static readonly CardAttackType QuickStrike = new CardAttackType("QuickStrike", AnimationState.QuickStrike);
        public static readonly CardAttackType Sweep = new CardAttackType("Sweep", AnimationState.Sweep);
        /// <summary>
        /// The config key is "Twostrike", which differs in case from the field name; the data must
        /// use this exact text for the lookup below to succeed.
        /// </summary>
        public static readonly CardAttackType TwoStrike = new CardAttackType("Twostrike", AnimationState.TwoStrike);
        public static readonly CardAttackType Stab = new CardAttackType("Stab", AnimationState.Stab);
        public static readonly CardAttackType Reversal = new CardAttackType("Reversal", AnimationState.Reversal);
        public static readonly CardAttackType Charge = new CardAttackType("Charge", AnimationState.Charge);
        public static readonly CardAttackType Bloodletting = new CardAttackType("Bloodletting", AnimationState.Bloodletting);
        public static readonly CardAttackType Bleedout = new CardAttackType("Bleedout", AnimationState.Bleedout);
        public static readonly CardAttackType Poke = new CardAttackType("Poke", AnimationState.Poke, true);
        /// <summary>
        /// Key is lowercase "reflect", unlike most keys in this list.
        /// </summary>
        public static readonly CardAttackType Reflect = new CardAttackType("reflect", AnimationState.Reflect);
        public static readonly CardAttackType UnstoppableSwing = new CardAttackType("UnstoppableSwing", AnimationState.UnstoppableSwing);
        public static readonly CardAttackType Whirlwind = new CardAttackType("Whirlwind", AnimationState.Whirlwind);
        public static readonly CardAttackType LandSpike = new CardAttackType("LandSpike", AnimationState.LandSpike);
        public static readonly CardAttackType HomerunSwing = new CardAttackType("HomerunSwing", AnimationState.HomerunSwing);
        public static readonly CardAttackType HandleJab = new CardAttackType("HandleJab", AnimationState.HandleJab);
        /// <summary>
        /// The lookup key is "ToeStub", while the animation state is named ToeStab.
        /// </summary>
        public static readonly CardAttackType ToeStub = new CardAttackType("ToeStub", AnimationState.ToeStab);
        public static readonly CardAttackType Launch = new CardAttackType("Launch", AnimationState.Launch);
        public static readonly CardAttackType WildSwing = new CardAttackType("WildSwing", AnimationState.WildSwing);
        public static readonly CardAttackType ChargeUpStrike = new CardAttackType("ChargeUpStrike", AnimationState.ChargeUpStrike);
        public static readonly CardAttackType DragonRising = new CardAttackType("DragonRising", AnimationState.DragonRising);
        public static readonly CardAttackType DragonAssault = new CardAttackType("DragonAssault", AnimationState.DragonAssault);
        public static readonly CardAttackType Opportunist = new CardAttackType("Opportunist", AnimationState.Opportunist);
        public static readonly CardAttackType Headbutt = new CardAttackType("Headbutt", AnimationState.Headbutt);
        public static readonly CardAttackType SonicStrike = new CardAttackType("SonicStrike", AnimationState.SonicStrike);
        public static readonly CardAttackType DownwardStrike = new CardAttackType("DownwardStrike", AnimationState.DownwardStrike);
        public static readonly CardAttackType SonicSwarm = new CardAttackType("SonicSwarm", AnimationState.SonicSwarm);
        public static readonly CardAttackType LightingStrike = new CardAttackType("LightingStrike", AnimationState.LightingStrike);
        public static readonly CardAttackType ShieldBash = new CardAttackType("ShieldBash", AnimationState.ShieldBash);
        public static readonly CardAttackType Shank = new CardAttackType("Shank", AnimationState.Shank);
        public static readonly CardAttackType Idle = new CardAttackType("Idle", AnimationState.Idle);
        public static readonly CardAttackType FlashBlockHit = new CardAttackType("FlashblockHit", AnimationState.FlashblockHit);

        /// <summary>
        /// A separate key that plays the same DownwardStrike animation as the DownwardStrike
        /// attack.
        /// </summary>
        public static readonly CardAttackType DownwardStrikeBack = new CardAttackType("DownwardStrikeBack", AnimationState.DownwardStrike);
    }


    /// <summary>
    /// Serializable wrapper that lets a CardAttackType be stored through SerializableStringEnum.
    /// The implicit operators below convert both ways.
    /// </summary>
    [System.Serializable]
    public class SerializableCardAttackType : SerializableStringEnum<CardAttackType>
    {
        public SerializableCardAttackType(TAStringEnum stringEnum) : base(stringEnum) { }

        public static implicit operator CardAttackType(SerializableCardAttackType serializable)
        {
            // Compares against null as the base wrapper type. A null wrapper converts to a null
            // CardAttackType instead of calling ToEnum.
            return (SerializableStringEnum<CardAttackType>)serializable != null ? serializable.ToEnum() : null;
        }

        public static implicit operator SerializableCardAttackType(CardAttackType nonSerialize)
        {
            // A null CardAttackType becomes a null wrapper rather than an empty one.
            return (nonSerialize != null) ? new SerializableCardAttackType(nonSerialize) : null;
        }
    }


    /// <summary>
    /// This is used for specifying defense attributes in cards
    /// </summary>
    public class CardDefenseCategory : TAStringEnum<CardDefenseCategory>
    {
        /// <summary>
        /// Values are lowercase snake-case keys, unlike the PascalCase keys in CardAttackType and
        /// CardDefenseType.
        /// </summary>
        protected CardDefenseCategory(string value) : base(value) { }

        public static readonly CardDefenseCategory Dodge = new CardDefenseCategory("dodge");
        public static readonly CardDefenseCategory Block = new CardDefenseCategory("block");
        public static readonly CardDefenseCategory Parry = new CardDefenseCategory("parry");
        public static readonly CardDefenseCategory StepBack = new CardDefenseCategory("step_back");
    }

    /// <summary>
    /// Defense actions from config, each mapped to the AnimationState the defender plays.
    /// </summary>
    public class CardDefenseType : TAStringEnum<CardDefenseType>
    {
        public readonly AnimationState AnimationState;

        protected CardDefenseType(string value, AnimationState animationState) : base(value)
        {
            this.AnimationState = animationState;
        }

        public static readonly CardDefenseType Block = new CardDefenseType("Block", AnimationState.Block);
        /// <summary>
        /// The config key is "Flashblock", with a lowercase b.
        /// </summary>
        public static readonly CardDefenseType FlashBlock = new CardDefenseType("Flashblock", AnimationState.Flashblock);
        public static readonly CardDefenseType Parry = new CardDefenseType("Parry", AnimationState.Parry);
        public static readonly CardDefenseType PushingParry = new CardDefenseType("PushingParry", AnimationState.PushingParry);
        public static readonly CardDefenseType Reflect = new CardDefenseType("Reflect", AnimationState.Reflect);
        public static readonly CardDefenseType Dodge = new CardDefenseType("Dodge", AnimationState.Dodge);
        public static readonly CardDefenseType CreateDistance = new CardDefenseType("CreateDistance", AnimationState.CreateDistance);
        public static readonly CardDefenseType SafeApproach = new CardDefenseType("SafeApproach", AnimationState.SafeApproach);
        public static readonly CardDefenseType SafeRetreat = new CardDefenseType("SafeRetreat", AnimationState.SafeRetreat);
        public static readonly CardDefenseType AggressiveParry = new CardDefenseType("AggressiveParry", AnimationState.AggressiveParry);
        public static readonly CardDefenseType FlurryDodge = new CardDefenseType("FlurryDodge", AnimationState.FlurryDodge);
        public static readonly CardDefenseType DefensivePosture = new CardDefenseType("DefensivePosture", AnimationState.DefensivePosture);
        public static readonly CardDefenseType PivotalStrike = new CardDefenseType("PivotalStrike", AnimationState.PivotalStrike);
    }


    /// <summary>
    /// Status-effect kinds named in effect strings. Each has a target side and a factory that
    /// creates the matching StatusEffect object.
    /// </summary>
    public class CardEffectType : TAStringEnum<CardEffectType>
    {
        /// <summary>
        /// Every lambda below constructs a new instance, so each call returns a fresh StatusEffect
        /// and none is shared between applications.
        /// </summary>
        public readonly EffectCreationHandler CreateStatusEffect;
        public readonly BattleTargetType Target;

        private CardEffectType(string value, BattleTargetType target, EffectCreationHandler effectCreationHandler) : base(value)
        {
            CreateStatusEffect = effectCreationHandler;
            Target = target;
        }

        /// <summary>
        /// Two-way choice: BattleTargetType.Self returns the caster, and any other value returns
        /// caster.Other.
        /// </summary>
        public MainGameplay.Controller.PlayerController GetTarget(MainGameplay.Controller.PlayerController caster)
        {
            return (Target == BattleTargetType.Self) ? caster : caster.Other;
        }

        public delegate MainGameplay.PlayerStatusEffect.StatusEffect EffectCreationHandler();

        public static readonly CardEffectType PlayerInstantHeal = new CardEffectType(
            "heal",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.InstantHeal(); });

        public static readonly CardEffectType PlayerHealWhileCasting = new CardEffectType(
            "heal_while_casting",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.HealWhileCasting(); });

        public static readonly CardEffectType PlayerClearNegativeStatus = new CardEffectType(
            "clear_status",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.ClearNegativeEffects(); });

        public static readonly CardEffectType PlayerExtraHP = new CardEffectType(
            "extra_hp",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.ExtraHP(); });

        public static readonly CardEffectType PlayerStaminaRegenIncrease = new CardEffectType(
            "stamina_regen_increase",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.StaminaRegenIncrease(); });

        public static readonly CardEffectType PlayerUnstoppableStartup = new CardEffectType(
            "unstoppable_startup",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.UnstoppableAttackDuration(); });

        public static readonly CardEffectType PlayerDodgeRepeatChanceIncrease = new CardEffectType(
            "increase_dodge_repeat",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.DodgeRepeatChanceIncrease(); });

        /// <summary>
        /// Creates the same ModifyStatsSupport with a Duration trigger as "player_stats_duration"
        /// below; only the key differs.
        /// </summary>
        public static readonly CardEffectType PlayerStatsModify = new CardEffectType(
            "player_stats",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.ModifyStatsSupport(
                Hope.MainGameplay.PlayerStatusEffect.StatusEffectExpirationTrigger.Duration); });

        /// <summary>
        /// Uses its own status-effect class rather than ModifyStatsSupport, and takes no trigger
        /// argument.
        /// </summary>
        public static readonly CardEffectType PlayerStatsModifyIfLowHP = new CardEffectType(
            "player_stats_low_hp",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.ModifyStatsMultipleAttacksLowHP(); });


        /// <summary>
        /// Enemy-targeted entries run through caster.Other in GetTarget, so they land on the
        /// opponent.
        /// </summary>
        public static readonly CardEffectType EnemyCurse = new CardEffectType(
            "enemy_curse",
            BattleTargetType.Enemy,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.Curse(); });

        public static readonly CardEffectType EnemyStun = new CardEffectType(
            "enemy_stun",
            BattleTargetType.Enemy,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.Stun(); });

        public static readonly CardEffectType EnemyStunIfIdle = new CardEffectType(
            "enemy_stun_idle",
            BattleTargetType.Enemy,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.StunSpecialAttack(); });

        public static readonly CardEffectType EnemyStatsModify = new CardEffectType(
            "enemy_stats",
            BattleTargetType.Enemy,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.ModifyStatsSupport(
                Hope.MainGameplay.PlayerStatusEffect.StatusEffectExpirationTrigger.Duration); });


        /// <summary>
        /// Same StaminaRegenIncrease class as "stamina_regen_increase"; the two keys create
        /// identical effects.
        /// </summary>
        public static readonly CardEffectType PlayerStaminaRegenIncreaseForDuration = new CardEffectType(
            "stamina_regen_duration",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.StaminaRegenIncrease();  });

        public static readonly CardEffectType PlayerUnstoppableStartupForDuration = new CardEffectType(
            "unstoppable_startup_duration",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.UnstoppableAttackDuration(); });

        public static readonly CardEffectType PlayerDodgeIncreaseForDuration = new CardEffectType(
            "increase_dodge_duration",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.DodgeRepeatChanceIncrease();  });

        public static readonly CardEffectType PlayerStatsModifyForDuration = new CardEffectType(
            "player_stats_duration",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.ModifyStatsSupport(
                Hope.MainGameplay.PlayerStatusEffect.StatusEffectExpirationTrigger.Duration); });

        /// <summary>
        /// Same ModifyStatsSupport as the duration variants, but constructed with the Attack
        /// trigger instead of Duration.
        /// </summary>
        public static readonly CardEffectType PlayerStatsModifyForNextAttack = new CardEffectType(
            "player_stats_one_attack",
            BattleTargetType.Self,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.ModifyStatsSupport(
                Hope.MainGameplay.PlayerStatusEffect.StatusEffectExpirationTrigger.Attack); });

        public static readonly CardEffectType EnemyStatsModifyForDuration = new CardEffectType(
            "enemy_stats_duration",
            BattleTargetType.Enemy,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.ModifyStatsSupport(
                Hope.MainGameplay.PlayerStatusEffect.StatusEffectExpirationTrigger.Duration); });

        /// <summary>
        /// Opponent-side stat change constructed with the GetHit trigger rather than Duration.
        /// </summary>
        public static readonly CardEffectType EnemyStatsModifyForNextHit = new CardEffectType(
            "enemy_stats_one_gethit",
            BattleTargetType.Enemy,
            () => { return new Hope.MainGameplay.PlayerStatusEffect.ModifyStatsSupport(
                Hope.MainGameplay.PlayerStatusEffect.StatusEffectExpirationTrigger.GetHit); });
    }


    /// <summary>
    /// Get-hit reactions listed in card config. An entry carries either a HitStrength or a direct
    /// AnimationState, depending on which constructor built it.
    /// </summary>
    public class CardGetHitType : TAStringEnum<CardGetHitType>
    {
        public readonly HitStrength Strength;
        public readonly AnimationState Animation = AnimationState.None;

        /// <summary>
        /// Strength-based entries keep Animation at None, so a consumer can tell them apart from
        /// animation-based entries.
        /// </summary>
        protected CardGetHitType(string value, HitStrength strength) : base(value)
        {
            Strength = strength;
            Animation = AnimationState.None;
        }

        /// <summary>
        /// Animation-based entries leave Strength at its default value.
        /// </summary>
        protected CardGetHitType(string value, AnimationState animation) : base(value)
        {
            Animation = animation;
        }


        public static readonly CardGetHitType Light = new CardGetHitType("light", HitStrength.Light);
        public static readonly CardGetHitType Medium = new CardGetHitType("medium", HitStrength.Medium);
        public static readonly CardGetHitType Heavy = new CardGetHitType("heavy", HitStrength.Heavy);
        public static readonly CardGetHitType KnockDown = new CardGetHitType("knockdown", HitStrength.Knockdown);
        public static readonly CardGetHitType KnockBack = new CardGetHitType("knockback", HitStrength.Knockback);
        public static readonly CardGetHitType Shank = new CardGetHitType("shank", HitStrength.Shank);
        /// <summary>
        /// The only get-hit entry defined by an animation (Stun) rather than a hit strength.
        /// </summary>
        public static readonly CardGetHitType EnemyStun = new CardGetHitType("enemy_stun", AnimationState.Stun);
        public static readonly CardGetHitType Stab = new CardGetHitType("stab", HitStrength.Stab);
    }
}
