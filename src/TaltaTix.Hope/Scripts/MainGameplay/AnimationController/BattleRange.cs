/*
 * Keeps two fighters on a single z line within the arena bounds and stops them from overlapping.
 * Init supplies the master and slave controllers. Each Update reads their z, clamps them to the
 * arena, separates them when they are closer than twice DefaultRange, then writes both positions
 * back with a mirrored x offset. Positions use TrueSync fixed-point FP values, and
 * ArenaBoderReached reports which controller was clamped.
 */
using System;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.Battle
{
    public class BattleRange
    {
        public static FP DefaultRange = FP.Half;
        public static FP BlockRange = FP.One * 18 / 10;
        public static readonly FP ArenaRadius = FP.One * 9;

        private AnimationController masterController;
        private AnimationController slaveController;

        public event Action<AnimationController> ArenaBoderReached;

        public void Init(AnimationController master, AnimationController slave)
        {
            this.masterController = master;
            this.slaveController = slave;
        }

        /// <summary>
        /// True when the master's front edge reaches the slave's rear edge, taking the master to
        /// stand at lower z. Example: master at 0 with radius 1 and slave at 1.8 with radius 0.8
        /// gives 1 &gt;= 1, so in range.
        /// </summary>
        public bool IsInAttackRange(FP masterRadius, FP slaveRadius)
        {
            return this.masterController.Transform.LocalPosition.z + masterRadius >= this.slaveController.Transform.LocalPosition.z - slaveRadius;
        }

        /// <summary>
        /// Distance along z only; the x offset is ignored.
        /// </summary>
        public FP GetPlayersDistance()
        {
            return FP.Abs(this.masterController.Transform.LocalPosition.z - this.slaveController.Transform.LocalPosition.z);
        }

        public void Update()
        {
            if (this.masterController == null || this.slaveController == null)
            {
                return;
            }

            FP masterZ = this.masterController.Transform.LocalPosition.z;
            FP slaveZ = this.slaveController.Transform.LocalPosition.z;

            FP range = DefaultRange;
            // With ArenaRadius 9 and range 0.5, master z stays within -8.5 to 7.5 and slave z
            // within -7.5 to 8.5. The triple margin on each fighter's inner side leaves room for
            // the other fighter one 2×range gap further on; for example, master at 7.5 puts the
            // slave at 8.5. The checks are strict, so a z exactly at a limit raises nothing.
            if (masterZ < -ArenaRadius + range)
            {
                masterZ = -ArenaRadius + range;
                this.RaiseArenaBorderReached(this.masterController);
            }

            if (slaveZ < -ArenaRadius + range * 3)
            {
                slaveZ = -ArenaRadius + range * 3;
                this.RaiseArenaBorderReached(this.slaveController);
            }

            if (slaveZ > ArenaRadius - range)
            {
                slaveZ = ArenaRadius - range;
                this.RaiseArenaBorderReached(this.slaveController);
            }

            if (masterZ > ArenaRadius - range * 3)
            {
                masterZ = ArenaRadius - range * 3;
                this.RaiseArenaBorderReached(this.masterController);
            }

            // Overlap means a gap under 2×range, which is 1 unit. An attacking master is pulled
            // back first, otherwise an attacking slave is pushed forward. Failing that, an idle
            // fighter holds still and the other moves. If none of these apply, both spread from
            // the midpoint; for example, master 2 and slave 2.4 become 1.7 and 2.7.
            if (masterZ + range > slaveZ - range)
            {
                if (masterController.IsAttackingState)
                {
                    masterZ = slaveZ - range * 2;
                }
                else if (slaveController.IsAttackingState)
                {
                    slaveZ = masterZ + range * 2;
                }
                else if (masterController.CurrentState == AnimationState.Idle)
                {
                    slaveZ = masterZ + range * 2;
                }
                else if (slaveController.CurrentState == AnimationState.Idle)
                {
                    masterZ = slaveZ - range * 2;
                }
                else
                {
                    FP mid = (slaveZ + masterZ) * FP.Half;
                    masterZ = mid - range;
                    slaveZ = mid + range;
                }
            }

            // The master goes to +x and the slave to -x of the configured offset, with y fixed at
            // 0; both positions are written on every Update that passes the null check.
            FP x = (FP)Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.PlayerOffsetX;
            this.masterController.SetPosition(new TSVector(x, 0, masterZ));
            this.slaveController.SetPosition(new TSVector(-x, 0, slaveZ));
        }

        private void RaiseArenaBorderReached(AnimationController animationController)
        {
            if (this.ArenaBoderReached != null)
            {
                this.ArenaBoderReached(animationController);
            }
        }
    }
}
