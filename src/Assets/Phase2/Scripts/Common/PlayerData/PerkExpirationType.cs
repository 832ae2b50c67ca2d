/*
 * Lists the ways an active perk can expire as string-keyed enumeration entries. Each entry binds a
 * string value to a handler from PerkExpirationLogics and optional PerkValidationParams. Several
 * entries reuse one handler, so the handler alone does not identify the entry.
 */
using TaltaTix.Hope.MainGameplay.Perk;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    public class PerkExpirationType : TAStringEnum<PerkExpirationType>
    {
        public readonly PerkExpirationLogicBase         ExpirationHandler;
        public readonly PerkValidationParams Parameters;


        public PerkExpirationType(string value, PerkExpirationLogicBase expirationHandler, PerkValidationParams parameters = null) : base(value)
        {
            ExpirationHandler = expirationHandler;
            Parameters = parameters;
        }

        #region Items Types
        
        public static readonly PerkExpirationType Never = new PerkExpirationType("never", PerkExpirationLogics.Never);

        public static readonly PerkExpirationType Duration = new PerkExpirationType("duration", PerkExpirationLogics.Duration);


        public static readonly PerkExpirationType ConditionFalse = new PerkExpirationType("condition_false", PerkExpirationLogics.ConditionFalse);
        /// <summary>
        /// An empty PerkValidationParams has every filter unset, so IsCardMatched accepts any card.
        /// The instance is created once and shared by every use of this entry, so changing its
        /// fields changes it for all of them.
        /// </summary>
        public static readonly PerkExpirationType AnyCardUseEnd = new PerkExpirationType("any_card_use_end", PerkExpirationLogics.CardUseEnd, new PerkValidationParams());
        public static readonly PerkExpirationType CardUseEndByType = new PerkExpirationType("card_use_end", PerkExpirationLogics.CardUseEndByType, new PerkValidationParams());
        /// <summary>
        /// Both status-missing entries use the StatusEffect handler with no parameters, so only
        /// their string values tell enemy from player.
        /// </summary>
        public static readonly PerkExpirationType EnemyStatusMissing = new PerkExpirationType("enemy_status_missing", PerkExpirationLogics.StatusEffect);
        public static readonly PerkExpirationType PlayerStatusMissing = new PerkExpirationType("player_status_missing", PerkExpirationLogics.StatusEffect);
        public static readonly PerkExpirationType PlayerGetHit = new PerkExpirationType("player_get_hit", PerkExpirationLogics.OnGetHit);
        public static readonly PerkExpirationType EnemyNotOnGround = new PerkExpirationType("enemy_not_on_ground", PerkExpirationLogics.NotOnGround);
        /// <summary>
        /// This is the only entry here that presets ComparisonType, which it sets to GreaterThan.
        /// </summary>
        public static readonly PerkExpirationType LastAttackDurationMore = new PerkExpirationType("last_attack_duration_more", PerkExpirationLogics.LastAttackDuration, new PerkValidationParams() { ComparisonType = PerkValidationLogicBase.ComparisonType.GreaterThan });



        
        #endregion
    }
}
