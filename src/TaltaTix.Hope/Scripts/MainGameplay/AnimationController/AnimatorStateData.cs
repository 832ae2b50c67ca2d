/*
 * Static tables and helpers that turn fighter animation states into animator trigger names, pick
 * the state that follows a finished one, and reshape certain animation events. Several lookups
 * share one key scheme: CalculateHash folds two or three enum values into an int, so a dictionary
 * can be keyed by a state-and-strength pair or by a stance, state and strength triple.
 * GetNextState and ConvertToTrigger work together through those keys: a blocked hit leads back to
 * Block with BlockLoop, and that same pair becomes the BlockLoop trigger. The remaining sets and
 * maps are lookup data read elsewhere.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.Battle
{
	public static class AnimationModifiers
	{
		/// <summary>
		/// Fallback returned by GetNextState when no transition matches: go back to Idle with
		/// default parameters.
		/// </summary>
		private static readonly Tuple<AnimationState, AnimStateParams> defaultState = new Tuple<AnimationState, AnimStateParams>(AnimationState.Idle, AnimStateParams.Default);
		/// <summary>
		/// Maps a hit strength to its fatal variant; for example, Knockback becomes KnockdownDead
		/// and Light becomes Dead. Strengths not listed, such as Block or BlockBreak, have no
		/// entry.
		/// </summary>
		public static readonly Dictionary<HitStrength, HitStrength> ToDead = new Dictionary<HitStrength, HitStrength>(){ { HitStrength.Light, HitStrength.Dead },
																														{ HitStrength.Medium, HitStrength.Dead },
																														{ HitStrength.Heavy, HitStrength.Dead },
																														{ HitStrength.Knockdown, HitStrength.KnockdownDead },
																														{ HitStrength.Knockback, HitStrength.KnockdownDead },
																														{ HitStrength.MidAirKnockdown, HitStrength.MidAirKnockdownDead },
																														{ HitStrength.Shank, HitStrength.ShankDead },
																														{ HitStrength.DoubleKnockdown, HitStrength.KnockdownDead },
																														{ HitStrength.StabEnd, HitStrength.StabDead }};

		/// <summary>
		/// Strengths whose GetHit trigger gets no direction suffix in ConvertToTrigger; every other
		/// strength gets one.
		/// </summary>
		private static readonly HashSet<HitStrength> hitWithoutDirection = new HashSet<HitStrength>(){ HitStrength.Knockdown,
																			HitStrength.Knockback,
																			HitStrength.MidAirKnockdown,
																			HitStrength.Shank,
																			HitStrength.DoubleKnockdown,
																			HitStrength.KnockdownEnd,
																			HitStrength.KnockdownDead,
																			HitStrength.MidAirKnockdownDead,
                                                                            HitStrength.ShankDead,
                                                                            HitStrength.BlockBreak,
                                                                            HitStrength.Stab,
                                                                            HitStrength.StabEnd,
                                                                            HitStrength.StabDead};

        /// <summary>
        /// Trigger names for state-and-strength pairs that don't follow the generic naming. Both
        /// are the loop stages that GetNextState enters after a blocked hit.
        /// </summary>
        private static readonly Dictionary<int, string> specialStates = new Dictionary<int, string>(){{CalculateHash(AnimationState.Block, HitStrength.BlockLoop), "BlockLoop" },
                                                                                                       { CalculateHash(AnimationState.DefensivePosture, HitStrength.BlockLoop), "DefensivePostureLoop" }};
        /// <summary>
        /// The same three strengths for which MoveCurveStateHit raises KnockdownStart and
        /// KnockdownEnd events.
        /// </summary>
        public static readonly HashSet<HitStrength> KnockdownStates = new HashSet<HitStrength>(){
            HitStrength.Knockdown,
            HitStrength.DoubleKnockdown,
            HitStrength.MidAirKnockdown};

        /// <summary>
        /// Keys are either (state, strength) or (last block stance, state, strength). A blocked
        /// GetHit returns to whichever stance was held, with LoopOnly set so the looped state skips
        /// its pre-curve. Fatal, stab and knockdown hits map to AnimationState.None instead of
        /// falling through to Idle.
        /// </summary>
        private static readonly Dictionary<int, Tuple<AnimationState, AnimStateParams>> transitions = new Dictionary<int, Tuple<AnimationState, AnimStateParams>>()
		{{CalculateHash(AnimationState.Block, AnimationState.GetHit, HitStrength.Block), new Tuple<AnimationState, AnimStateParams>(AnimationState.Block, new AnimStateParams(){ Strength = HitStrength.BlockLoop, LoopOnly = true})},
     { CalculateHash(AnimationState.DefensivePosture, AnimationState.GetHit, HitStrength.Block), new Tuple<AnimationState, AnimStateParams>(AnimationState.DefensivePosture, new AnimStateParams() { Strength = HitStrength.BlockLoop, LoopOnly = true})},
     { CalculateHash(AnimationState.GetHit, HitStrength.Dead), new Tuple<AnimationState, AnimStateParams>(AnimationState.None, AnimStateParams.Default)},
	 { CalculateHash(AnimationState.GetHit, HitStrength.KnockdownDead), new Tuple<AnimationState, AnimStateParams>(AnimationState.None, AnimStateParams.Default)},
	 { CalculateHash(AnimationState.GetHit, HitStrength.MidAirKnockdownDead), new Tuple<AnimationState, AnimStateParams>(AnimationState.None, AnimStateParams.Default)},
	 { CalculateHash(AnimationState.GetHit, HitStrength.ShankDead), new Tuple<AnimationState, AnimStateParams>(AnimationState.None, AnimStateParams.Default)},
	 { CalculateHash(AnimationState.GetHit, HitStrength.Stab), new Tuple<AnimationState, AnimStateParams>(AnimationState.None, AnimStateParams.Default)},
	 { CalculateHash(AnimationState.GetHit, HitStrength.StabDead), new Tuple<AnimationState, AnimStateParams>(AnimationState.None, AnimStateParams.Default)},
	 { CalculateHash(AnimationState.GetHit, HitStrength.Knockdown), new Tuple<AnimationState, AnimStateParams>(AnimationState.None, AnimStateParams.Default)},
	 { CalculateHash(AnimationState.GetHit, HitStrength.DoubleKnockdown), new Tuple<AnimationState, AnimStateParams>(AnimationState.None, AnimStateParams.Default)}
		};

		public static readonly HashSet<AnimationState> AttackingStates = new HashSet<AnimationState>(){ AnimationState.Flurry,
                                                                                                        AnimationState.FrontKick,
                                                                                                        AnimationState.FullSlow,
                                                                                                        AnimationState.HeavyStrike,
                                                                                                        AnimationState.LeapStrike,
                                                                                                        AnimationState.Strike,
                                                                                                        AnimationState.InsertStrike,
                                                                                                        AnimationState.QuickStrike,
                                                                                                        AnimationState.Sweep,
                                                                                                        AnimationState.TwoStrike,
                                                                                                        AnimationState.Stab,
                                                                                                        AnimationState.Reversal,
                                                                                                        AnimationState.Charge,
                                                                                                        AnimationState.Bloodletting,
                                                                                                        AnimationState.Bleedout,
                                                                                                        AnimationState.Poke,
                                                                                                        AnimationState.ShankGrabed,
                                                                                                        AnimationState.HandleJab,
                                                                                                        AnimationState.HomerunSwing,
                                                                                                        AnimationState.LandSpike,
                                                                                                        AnimationState.Launch,
                                                                                                        AnimationState.UnstoppableSwing,
                                                                                                        AnimationState.Whirlwind,
                                                                                                        AnimationState.WildSwing,
                                                                                                        AnimationState.ChargeUpStrike,
                                                                                                        AnimationState.ToeStab,
                                                                                                        AnimationState.BlowBack,
                                                                                                        AnimationState.ShieldBash,
                                                                                                        AnimationState.Headbutt,
                                                                                                        AnimationState.LightingStrike,
                                                                                                        AnimationState.SonicStrike,
                                                                                                        AnimationState.SonicSwarm,
                                                                                                        AnimationState.DownwardStrike,
                                                                                                        AnimationState.DragonAssault,
                                                                                                        AnimationState.DragonRising,
                                                                                                        AnimationState.Opportunist,
                                                                                                        AnimationState.PivotalStrike,
                                                                                                        AnimationState.Shank,
                                                                                                        AnimationState.FlashblockHit};

        /// <summary>
        /// Builds the animator trigger name from the state and its parameters. GetHit gets the
        /// strength and, unless the strength is in hitWithoutDirection, the direction: a Light hit
        /// gives GetHit_Light_{Direction}, while a Knockdown hit gives GetHit_Knockdown. Parry and
        /// OffBalance add only the direction, and IdleUI adds the gender code.
        /// </summary>
        public static string ConvertToTrigger(AnimationState state, AnimStateParams stateParams, char genderCode)
        {
            if (state == AnimationState.GetHit)
            {
                if (hitWithoutDirection.Contains(stateParams.Strength))
                {
                    return $"{state}_{stateParams.Strength}";
                }
                return $"{state}_{stateParams.Strength}_{stateParams.Direction}";
            }

            if (state == AnimationState.Parry || state == AnimationState.OffBalance)
            {
                return $"{state}_{stateParams.Direction}";
            }

            if (state == AnimationState.IdleUI)
            {
                return $"{state}_{genderCode}";
            }

            // Checked after the specific cases. For example, Block with strength BlockLoop yields
            // BlockLoop, while Block with any other strength falls through to the bare name Block.
            if (specialStates.TryGetValue(CalculateHash(state, stateParams.Strength), out string name))
            {
                return name;
            }

            return state.ToString();
        }

		/// <summary>
		/// Tries the two-value key first, so fatal and knockdown hits resolve the same way whatever
		/// stance was held. Only when that misses does the stance-qualified key apply, which is how
		/// a blocked hit resumes a stance. Example: lastBlockStance DefensivePosture, state GetHit
		/// and strength Block miss the first lookup and match the second, giving DefensivePosture
		/// with BlockLoop and LoopOnly. Every other combination returns Idle.
		/// </summary>
		public static Tuple<AnimationState, AnimStateParams> GetNextState(AnimationState lastBlockStance, AnimationState currState, AnimStateParams stateParams)
		{
			if (transitions.TryGetValue(CalculateHash(currState, stateParams.Strength), out Tuple<AnimationState, AnimStateParams> nextState))
			{
				return nextState;
			}

			if (transitions.TryGetValue(CalculateHash(lastBlockStance, currState, stateParams.Strength), out nextState))
			{
				return nextState;
			}

			return defaultState;
		}

        /// <summary>
        /// Keyed by animation state; only GetHit has an entry, a set of footstep, death, knee,
        /// stand-up and sword-in-ground sounds.
        /// </summary>
        public static readonly Dictionary<AnimationState, HashSet<SoundIDs.Serializable>> SoundsReqParams = new Dictionary<AnimationState, HashSet<SoundIDs.Serializable>>()
        {
            {
                    AnimationState.GetHit,
                    new HashSet<SoundIDs.Serializable>()
                    {
                        SoundIDs.Footstep,
                        SoundIDs.FootstepMovement,
                        SoundIDs.PlayerDieScene,
                        SoundIDs.PlayerDieMetalArmor,
                        SoundIDs.Knee,
                        SoundIDs.StandUp,
                        SoundIDs.BackIntoPosition,
                        SoundIDs.SwordInGround,
                        SoundIDs.SwordOutOfGround,
                    }
            }
        };

        /// <summary>
        /// Rewrites the event in place: a LoopStarted event on the Block state, such as the one a
        /// looped move-curve state raises when its pre-curve ends, becomes BlockStart. Every other
        /// event passes unchanged.
        /// </summary>
        public static void ModifyEvent(ref AnimationEvent animationEvent)
        {
            if (animationEvent.EventType == AnimationEventType.LoopStarted && animationEvent.State == AnimationState.Block)
            {
                animationEvent.EventType = AnimationEventType.BlockStart;
            }
        }

        /// <summary>
        /// Folds the enums into one int key, reading each one's numeric value through
        /// Convert.ToInt32. The count seeds the result, so a pair and a triple start from different
        /// values; each value is then added after multiplying by 314159. For two values a and b:
        /// the result starts at 2, becomes 628318 + a, then (628318 + a) * 314159 + b, which
        /// exceeds the int range and wraps under C#'s default unchecked arithmetic. Order matters,
        /// because each value is multiplied a different number of times.
        /// </summary>
        private static int CalculateHash(params Enum[] values)
        {

            int result = values.Length;

            for (int i = 0; i < values.Length; i++)
            {
                result = result * 314159 + Convert.ToInt32(values[i]);
            }

            return result;
        }
    }
}
