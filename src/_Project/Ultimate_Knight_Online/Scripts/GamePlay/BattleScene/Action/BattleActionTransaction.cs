/*
 * Collects the outcome of one battle action from a single source: the hit info, HP and stamina
 * changes, and flags for defence break, interrupt, deflection and grab. Each value has its own
 * setter and nothing is derived, so callers fill in only what applies and readers see defaults for
 * the rest.
 */
using TaltaTix.Hope.Battle;

namespace TaltaTix.Hope.MainGameplay
{
    public class BattleActionTransaction
    {
        public readonly BattleTransactionSource Source;

        public BattleActionTransaction(BattleTransactionSource source)
        {
            this.Source = source;
            // Set explicitly so that an action with no deflection reports no off-balance direction
            // until SetAttackDeflected supplies one.
            this.OffBalanceDirection = HitDirection.None;
        }

        public BattleHitInfo HitInfo { get; private set; }
        public TrueSync.FP ChangingHP { get; private set; }
        public bool CheckMaxHP { get; private set; }
        public TrueSync.FP ChangingStamina { get; private set; }
        public bool BreakDefend { get; private set; }
        public bool InterruptAttack { get; private set; }
        public bool AttackDeflected { get; private set; }
        public HitDirection OffBalanceDirection { get; private set; }
        public UserAuthentication.CardGetHitType GrabGetHitType { get; private set; }

        public void SetHitInfo(BattleHitInfo hitInfo)
        {
            HitInfo = hitInfo;
        }

        /// <summary>
        /// The HP change and whether the max-HP check applies are set together, so one call always
        /// replaces both.
        /// </summary>
        public void SetChangingHP(TrueSync.FP changingHP, bool checkMaxHP)
        {
            ChangingHP = changingHP;
            CheckMaxHP = checkMaxHP;
        }

        public void SetChangingStamina(TrueSync.FP changingStamina)
        {
            ChangingStamina = changingStamina;
        }

        public void SetBreakDefend(bool breakDefend)
        {
            BreakDefend = breakDefend;
        }

        public void SetInterruptAttack(bool interruptAttack)
        {
            InterruptAttack = interruptAttack;
        }

        public void SetAttackDeflected(bool attackDeflected, HitDirection offBalanceDirection)
        {
            AttackDeflected = attackDeflected;
            OffBalanceDirection = offBalanceDirection;
        }

        public void SetGrabbed(UserAuthentication.CardGetHitType grabGetHitType)
        {
            GrabGetHitType = grabGetHitType;
        }
    }
}
