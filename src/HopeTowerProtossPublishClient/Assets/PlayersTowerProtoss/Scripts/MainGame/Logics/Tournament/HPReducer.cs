/*
 * Drains both fighters' HP by a fixed share of their max HP at a fixed game-time interval during a
 * tournament special mode. The reducer does nothing until Activate loads the interval and the
 * percentage from the mode's special values. After that, UpdateTransactionalLogic adds up
 * deltaTime and, once the next due time is reached, hits the local and the enemy controllers.
 * Reset rewinds the clock but keeps the activation and the configured values.
 */
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Utilities;
using TrueSync;
namespace TaltaTix.Hope.MainGameplay.Tournament
{
    public class HPReducer
    {
        private readonly TournamentSpecialModeController tour;
        /// <summary>
        /// False until Activate; while false, updates return early, so the MaxValue interval
        /// default never reaches the due-time sum.
        /// </summary>
        private bool isActive;
        private FP currentTime;
        private FP lastReductionTime = FP.Zero;
        /// <summary>
        /// Uses the same time units as the deltaTime passed to UpdateTransactionalLogic.
        /// </summary>
        public FP HPReductionInterval { get; private set; }
        /// <summary>
        /// A fraction of max HP, not a whole percent: 0.1 takes 10%.
        /// </summary>
        public FP HPReductionPercentage { get; private set; }

        public HPReducer(TournamentSpecialModeController tour)
        {
            this.tour = tour;
            HPReductionInterval = FP.MaxValue;
            HPReductionPercentage = FP.Zero;
            Reset();
        }

        public void Activate(TournamentSpecialModeLiveops mode)
        {
            HPReductionInterval = mode.SpecialValue1.ToFP();
            HPReductionPercentage = mode.SpecialValue2.ToFP();
            isActive = true;
        }

        public void UpdateTransactionalLogic(FP deltaTime)
        {
           if(!isActive)
                return;
            currentTime += deltaTime;
            // Due times advance from the previous due time, not from currentTime, so the cadence
            // stays fixed. With interval 10 and deltas of 3, the drain fires at currentTime 12 and
            // the next one is due at 20, not 22. At most one drain happens per call.
            FP nextReductionTime = GetNextReductionTime();
            if (currentTime >= nextReductionTime)
            {
                DeductHP(MonoSingleton<MainGameplayManager>.Instance.MyController);
                DeductHP(MonoSingleton<MainGameplayManager>.Instance.EnemyController);
                lastReductionTime = nextReductionTime;
            }
        }

        public void Reset()
        {
            currentTime = FP.Zero;
            lastReductionTime = FP.Zero;
        }

        private FP GetNextReductionTime()
        {
            return lastReductionTime + HPReductionInterval;
        }

        private void DeductHP(PlayerController player)
        {
            FP playerHP = player.BattleController.CurrentHP;
            // Caps the drain so it never kills; the lowest HP it leaves is 1.
            FP maxPossibleReduceHP = playerHP - FP.One;
            // MaxHP 1000 and percentage 0.1 give 100; a player at 40 HP loses only 39.
            FP reduceHP = player.BattleController.MaxHP * HPReductionPercentage;

            if (reduceHP > maxPossibleReduceHP)
            {
                reduceHP = maxPossibleReduceHP;
            }

            player.BattleController.ReduceHP(reduceHP, BattleTransactionSource.TournamentSpecialMode);
        }
    }
}
