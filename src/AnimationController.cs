/*
 * Drives one character's Animator and forward movement from fixed-point ticks. RefreshAnimator
 * picks the controller and MoveStates for the avatar's weapon set, and GoToState cross-fades to a
 * state and hands it to MoveCurveController. UpdateNetworkTime first applies any queued next
 * state, then scales the tick, advances the move curve and moves the transform. It also banks the
 * time, which Update feeds to the Animator in fixed steps. Curve events return through
 * OnCurveAnimationEvent, which queues the follow-up state on AnimationEnd. In UI mode FixedUpdate
 * drives the ticks, while emotes and executions switch to root motion with move curves off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Driver = TrueSync;
using TaltaTix.Hope.Avatar;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;
using TaltaTix.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TaltaTix.Hope.Battle {
    public class AnimationController : MonoBehaviour {
        /// <summary>
        /// Suffixes that PlayExecution appends to the execution name: for "X", the winner's body
        /// plays "X_Win", the loser's "X_Lose", and the camera plays "X_Cam".
        /// </summary>
        private const string executionCameraPostfix = "_Cam";
        private const string executionWinPostfix = "_Win";
        private const string executionLosePostfix = "_Lose";
        /// <summary>
        /// When true, FixedUpdate calls UpdateNetworkTime itself and Update no longer steps the
        /// Animator by hand; InitializeForUI sets it and InitializeForBattle clears it.
        /// </summary>
        [SerializeField] public bool SelfUpdate = false;

        [SerializeField] private AvatarController avatar;
        [SerializeField] private Animator animator;
        [SerializeField] private FXController fxController;
        [SerializeField] private TransformController transformController;
        [SerializeField] private AnimatorSet[] animatorSets;
        [SerializeField] private AnimationCameraMap animationCameraMap;

        private Dictionary<AnimationWeaponSet, MoveStates> weaponStates;
        private MoveStates currentMoveSet;
        private AnimationState prevState;
        private string currentTriggerName;
        /// <summary>
        /// Set by SetNextAnimation and consumed at the start of the next UpdateNetworkTime, so a
        /// state chosen during a tick takes effect on the following tick.
        /// </summary>
        private bool hasPendingNextAnimation;
        private AnimationState nextAnimation;
        private AnimStateParams nextAnimationParams;
        /// <summary>
        /// Updated only when ApplyModifiers sees a blocked GetHit, and passed to
        /// AnimationModifiers.GetNextState when a state ends.
        /// </summary>
        private AnimationState lastBlockStance;

        /// <summary>
        /// Scaled tick time not yet given to the Animator; Update drains it in steps of 1 /
        /// animatorFramesPerSeconds.
        /// </summary>
        private Driver.FP deltaTimeout;
        private Coroutine previewRoutine;

        public readonly MoveCurveStateController MoveCurveController = new MoveCurveStateController();
        public event Action<AnimationEvent, object> AnimationEventTriggered;
        public event Action<AnimationSoundEvent> SoundEventTriggered;
        public TransformController Transform => transformController;
        public AnimationState CurrentState { get; private set; }
        public AnimStateParams CurrentStateParams { get; private set; }
        public bool IsAttackingState => AnimationModifiers.AttackingStates.Contains(CurrentState);
        public AnimationWeaponSet WeaponSet => currentMoveSet.WeaponSet;
        public List<MoveCurveState> MoveCurveStatesList => currentMoveSet.States;
        public AnimationCameraMap AnimationCameraMap => animationCameraMap;

        /// <summary>
        /// With the default of 60, Update advances the Animator in steps of 1/60 s.
        /// </summary>
        [SerializeField] private Driver.FP animatorFramesPerSeconds = 60;
        [SerializeField] private bool enableMoveCurves = true;
        [SerializeField] private Driver.FP speedMultiplier = Driver.FP.One;
        /// <summary>
        /// Static, so turning it off ignores the curve speed multiplier for every instance.
        /// </summary>
        public static bool EnableSpeedCurve = true;

        [Serializable]
        public struct AnimatorSet {
            public AnimationWeaponSet weaponSet;
            public MoveStates moveStates;
            public RuntimeAnimatorController animator;
        }

        /// <summary>
        /// Keeps the component disabled until one of the Initialize methods runs, and subscribes to
        /// the curve events once for the object's life.
        /// </summary>
        private void Awake() {
            enabled = false;
            prevState = AnimationState.Idle;
            CurrentState = AnimationState.Idle;
            lastBlockStance = AnimationState.Idle;
            CurrentStateParams = AnimStateParams.Default;
            MoveCurveController.AnimationEventTriggered += OnCurveAnimationEvent;
            MoveCurveController.SoundEventTriggered += OnCurveSoundEvent;
        }

        /// <summary>
        /// The Animator is disabled here so it never advances on its own; Update steps it manually
        /// from deltaTimeout. RefreshAnimator must come first because GoToState looks states up in
        /// currentMoveSet.
        /// </summary>
        public void InitializeForBattle() {
            RefreshAnimator();
            fxController.InitializeFX();
            transformController.SetEnable(true);

            enabled = true;
            animator.applyRootMotion = false;
            animator.enabled = false;
            enableMoveCurves = true;
            speedMultiplier = Driver.FP.One;

            SelfUpdate = false;

            PlayersRotationController playersRotationController = FindObjectOfType<PlayersRotationController>();
            if (playersRotationController != null) {
                playersRotationController.RegisterTransform(transformController);
            }

            Debug.Assert(animator.avatar.isValid, "Avatar is not valid!");
            GoToState(AnimationState.Idle, AnimStateParams.Default);
        }

        /// <summary>
        /// Here Unity runs the Animator at normal speed, the transform controller is off and any
        /// running preview is stopped before the pose resets to IdleUI with no blend.
        /// </summary>
        public void InitializeForUI() {
            RefreshAnimator();

            transformController.SetEnable(false);
            enabled = true;
            animator.applyRootMotion = false;
            animator.enabled = true;
            animator.speed = 1f;
            enableMoveCurves = true;
            speedMultiplier = Driver.FP.One;

            SelfUpdate = true;

            Debug.Assert(animator.avatar.isValid, "Avatar is not valid!");

            SetRotation(Driver.TSQuaternion.identity);
            transform.rotation = Quaternion.identity;

            if (previewRoutine != null) {
                StopCoroutine(previewRoutine);
                previewRoutine = null;
            }

            GoToState(AnimationState.IdleUI, new AnimStateParams {
                BlendingTime = 0f
            });
        }

        /// <summary>
        /// Null params fall back to AnimStateParams.Default; passing None only clears the pending
        /// flag and leaves the stored state unused.
        /// </summary>
        public void SetNextAnimation(AnimationState trigger, AnimStateParams stateParams) {
            nextAnimation = trigger;
            nextAnimationParams = stateParams ?? AnimStateParams.Default;
            hasPendingNextAnimation = trigger != AnimationState.None;
        }
        
        /// <summary>
        /// ApplyModifiers must run before CurrentStateParams is overwritten, because it compares
        /// against the previous state's strength. The params object is written to directly, so
        /// callers share any changes.
        /// </summary>
        public void GoToState(AnimationState trigger, AnimStateParams stateParams) {
            var containsState = currentMoveSet.StatesLookup.ContainsKey(trigger);
            Debug.Assert(containsState, "States does not contain state: " + trigger);

            ApplyModifiers(trigger, ref stateParams);

            // For directional states, a direction with no curve is replaced by the first direction
            // that has one, so MoveCurveStateDirectional.GetCurve never indexes a missing curve.
            if (containsState && currentMoveSet.StatesLookup[trigger] is MoveCurveStateDirectional curveState) {
                if (!IsDirectionValid(curveState, stateParams.Direction)) {
                    stateParams.Direction = GetAnyValidDirection(curveState);
                }
            }

            // The Animator state name comes from the state, its params and the last element of
            // avatar.AvatarGender.
            string triggerName = AnimationModifiers.ConvertToTrigger(trigger, stateParams,
                avatar.AvatarGender[avatar.AvatarGender.Length - 1]);
            animator.CrossFadeInFixedTime(triggerName, stateParams.BlendingTime.AsFloat());

            MoveCurveController.SetAnimationState(trigger, stateParams);

            prevState = CurrentState;
            CurrentState = trigger;
            CurrentStateParams = stateParams;
            currentTriggerName = triggerName;
        }

        /// <summary>
        /// The same name selects the body clip, the sound and the camera clip; a missing sound is
        /// only logged, and the animation still plays.
        /// </summary>
        public void PlayEmote(string emoteAnimationName, float blendingTime, Animator cameraAnimator,
            bool inShop) {
            PlayAnimation(emoteAnimationName, blendingTime);
            
            SoundIDs soundEmote = TAStringEnum<SoundIDs>.FromString(emoteAnimationName);
            if (soundEmote != null)
                SoundManager.Instance.Play(soundEmote.Path, false);
            else
                Debug.LogAssertion($"Emote Sound ID {emoteAnimationName} not found");

            if (cameraAnimator != null) {
                cameraAnimator.enabled = true;
                CameraAnimatorContainer animContainer = cameraAnimator.GetComponent<CameraAnimatorContainer>();
                Debug.Assert(animContainer != null, "Animation container not found!");
                animContainer.ActivateEmoteAnimator(inShop);
                cameraAnimator.CrossFadeInFixedTime(emoteAnimationName, blendingTime);
            }
        }

        /// <summary>
        /// Only the winner plays the execution sound, but both sides log when it is missing.
        /// </summary>
        public void PlayExecution(string executionName, float blendingTime, Animator cameraAnimator,
            AnimationWeaponSet weaponType, bool winner) {
            PlayAnimation(winner ? executionName + executionWinPostfix : executionName + executionLosePostfix,
                blendingTime);

            // Execution SFX
            SoundIDs executionSound = TAStringEnum<SoundIDs>.FromString(executionName);
            if (executionSound != null) {
                if (winner)
                    SoundManager.Instance.Play(executionSound.Path, false);
            }
            else
                Debug.LogAssertion($"Execution Sound ID {executionName} not found");

            // Execution Camera Animation
            if (cameraAnimator != null) {
                cameraAnimator.enabled = true;
                CameraAnimatorContainer animContainer = cameraAnimator.GetComponent<CameraAnimatorContainer>();
                Debug.Assert(animContainer != null, "Animation container not found!");
                animContainer.ActivateExecutionAnimator(weaponType);
                cameraAnimator.CrossFadeInFixedTime(executionName + executionCameraPostfix, blendingTime);
            }
        }

        /// <summary>
        /// Going to Idle first resets the move curve state. Disabling move curves afterwards stops
        /// UpdateNetworkTime from moving the transform and Update from stepping the Animator, so
        /// Unity plays the clip with root motion from the origin.
        /// </summary>
        private void PlayAnimation(string animationName, Driver.FP blendingTime) {
            ApplyAnimatorSpeed(1);
            ApplySpeedMultiplier(1);
            GoToState(AnimationState.Idle, AnimStateParams.Default);

            animator.CrossFadeInFixedTime(animationName, blendingTime.AsFloat());

            transformController.SetEnable(false);
            animator.applyRootMotion = true;
            animator.enabled = true;
            enableMoveCurves = false;

            avatar.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
        }

        /// <summary>
        /// Starting a new preview stops the previous one, so at most one preview routine runs.
        /// </summary>
        public void PlayPreviewAnimation(AnimationState state) {
            if (previewRoutine != null) {
                StopCoroutine(previewRoutine);
            }

            previewRoutine = StartCoroutine(PreviewRoutine(state));
        }

        public Driver.FP GetAttackRange(AnimationState state) {
            return currentMoveSet.StatesLookup[state].AttackRange;
        }

        public void SetPosition(Driver.TSVector position) {
            transformController.SetLocalPosition(position);
        }

        public void SetRotation(Driver.TSQuaternion rotation) {
            transformController.SetLocalRotation(rotation);
        }

        /// <summary>
        /// The first set whose weapon set matches wins; if none matches, the previous controller
        /// and move set stay in place.
        /// </summary>
        public void RefreshAnimator() {
            foreach (AnimatorSet set in animatorSets) {
                if (set.weaponSet == avatar.WeaponType.WeaponSet) {
                    animator.runtimeAnimatorController = set.animator;
                    currentMoveSet = set.moveStates;
                    MoveCurveController.Init(currentMoveSet);
                    break;
                }
            }
        }

        /// <summary>
        /// A missing event fails the assertion and yields zero, not null.
        /// </summary>
        public Driver.FP GetEventTime(AnimationState state, AnimationEventType eventType) {
            AnimationEvent animationEvent = GetEvent(state, eventType);
            Debug.AssertFormat(animationEvent != null, "{0} event not found: {1}!", eventType, state);
            if (animationEvent != null)
                return animationEvent.Time;

            return Driver.FP.Zero;
        }

        /// <summary>
        /// Uses default params, so for directional states the length comes from the curve at the
        /// default direction.
        /// </summary>
        public Driver.FP GetAnimationLength(AnimationState state) {
            var stateCurve = currentMoveSet.StatesLookup[state];
            return stateCurve.GetLength(AnimStateParams.Default);
        }

        public bool IsEventExists(AnimationState state, AnimationEventType eventType) {
            AnimationEvent animationEvent = GetEvent(state, eventType);
            return animationEvent != null;
        }

        public void ApplySpeedMultiplier(Driver.FP multiplier) {
            speedMultiplier = multiplier;
        }

        public void ApplyAnimatorSpeed(Driver.FP speed) {
            animator.speed = speed.AsFloat();
        }

        /// <summary>
        /// Example: a 1/60 s tick with speedMultiplier 1, SpeedRatio 2 and a curve speed of 0.5
        /// stays 1/60 s; the curve's move delta times DistanceRatio moves the transform along local
        /// z. Time is banked in deltaTimeout even when move curves are off.
        /// </summary>
        public void UpdateNetworkTime(Driver.FP timeDelta) {
            if (hasPendingNextAnimation) {
                GoToState(nextAnimation, nextAnimationParams);
                hasPendingNextAnimation = false;
                nextAnimationParams = null;
            }

            if (enableMoveCurves) {
                timeDelta = timeDelta * speedMultiplier * CurrentStateParams.SpeedRatio;

                var speedMul = EnableSpeedCurve ? MoveCurveController.GetSpeedMultiplier() : Driver.FP.One;
                timeDelta *= speedMul;

                // Update move curve
                var moveDelta = MoveCurveController.UpdateState(timeDelta);

                transformController.TranslateLocal(0, 0, moveDelta * CurrentStateParams.DistanceRatio);
            }

            deltaTimeout += timeDelta;
        }

        /// <summary>
        /// The event may be changed by AnimationModifiers before use; on AnimationEnd the follow-up
        /// state is only queued, and subscribers get the current params' Payload.
        /// </summary>
        private void OnCurveAnimationEvent(AnimationEvent e) {
            AnimationModifiers.ModifyEvent(ref e);

            if (e.EventType == AnimationEventType.AnimationEnd) {
                // Check next animation
                var (triggerState, triggerParams) =
                    AnimationModifiers.GetNextState(lastBlockStance, CurrentState, CurrentStateParams);
                SetNextAnimation(triggerState, triggerParams);
            }
            
            AnimationEventTriggered?.Invoke(e, CurrentStateParams.Payload);
        }

        private void OnCurveSoundEvent(AnimationSoundEvent e) {
            SoundEventTriggered?.Invoke(e);
        }

        /// <summary>
        /// Returns the first event of the given type in the state's list, or null when there is
        /// none.
        /// </summary>
        public AnimationEvent GetEvent(AnimationState state, AnimationEventType eventType) {
            Debug.AssertFormat(currentMoveSet.StatesLookup.ContainsKey(state), "AnimationController.InvalidState: {0}, WeaponSet: {1}",
                state, avatar.WeaponType.WeaponSet);
            var events = currentMoveSet.StatesLookup[state].Events;
            for (int i = 0; i < events.Count; i++) {
                if (events[i].EventType == eventType) {
                    return events[i];
                }
            }

            return null;
        }

        public Driver.FP GetStateTime() {
            return MoveCurveController.CurrentStateTime;
        }

        /// <summary>
        /// Example: with three curve slots and slot 1 null, direction 1 is invalid, while 0 and 2
        /// are valid; negative or out-of-range values are also invalid.
        /// </summary>
        private bool IsDirectionValid(MoveCurveStateDirectional moveCurve, HitDirection direction) {
            int directionFlag = (int) direction;
            return directionFlag >= 0 && directionFlag < moveCurve.curves.Length &&
                   moveCurve.curves[directionFlag] != null;
        }

        /// <summary>
        /// Returns the lowest index with a curve, or HitDirection.None when every slot is null.
        /// </summary>
        private HitDirection GetAnyValidDirection(MoveCurveStateDirectional moveCurve) {
            var defaultDir = HitDirection.None;
            for (int i = 0; i < moveCurve.curves.Length; i++) {
                var curve = moveCurve.curves[i];
                if (curve != null) {
                    defaultDir = (HitDirection) i;
                    break;
                }
            }

            return defaultDir;
        }

        /// <summary>
        /// Only GetHit is changed. A killing blow maps its strength through ToDead when a mapping
        /// exists. A knockdown landing during a knockdown becomes DoubleKnockdown. A blocked hit
        /// records the stance and becomes Block or BlockBreak.
        /// </summary>
        private void ApplyModifiers(AnimationState state, ref AnimStateParams animParams) {
            switch (state) {
                case AnimationState.GetHit: {
                    if (animParams.IsKillingBlow) {
                        if (AnimationModifiers.ToDead.ContainsKey(animParams.Strength)) {
                            animParams.Strength = AnimationModifiers.ToDead[animParams.Strength];
                        }
                    }
                    else {
                        if (AnimationModifiers.KnockdownStates.Contains(CurrentStateParams.Strength) &&
                            AnimationModifiers.KnockdownStates.Contains(animParams.Strength)) {
                            animParams.Strength = HitStrength.DoubleKnockdown;
                        }
                        else if (animParams.IsBlocking) {
                            lastBlockStance = (CurrentState == AnimationState.DefensivePosture)
                                ? AnimationState.DefensivePosture
                                : AnimationState.Block;

                            animParams.Strength = (animParams.IsDefenseBreaking)
                                ? HitStrength.BlockBreak
                                : HitStrength.Block;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Plays the state with normal speeds and waits about its length in frame time, then
        /// returns to Idle. Looped states wait for the pre-curve plus one loop; other states wait
        /// 0.1 s less than the curve length.
        /// </summary>
        private System.Collections.IEnumerator PreviewRoutine(AnimationState state) {
            ApplyAnimatorSpeed(1);
            ApplySpeedMultiplier(1);
            GoToState(state, AnimStateParams.Default);

            AnimStateParams animStateParams = AnimStateParams.Default;
            MoveCurveState curveState = currentMoveSet.StatesLookup[CurrentState];
            if (curveState is MoveCurveStateDirectional directionalCurve) {
                animStateParams.Direction = GetAnyValidDirection(directionalCurve);
            }

            var length = curveState.GetLength(animStateParams) - 0.1f;
            if (curveState is MoveCurveStateLooped looped) {
                length = looped.PreCurve.MoveCurve.Length + looped.Curve.MoveCurve.Length;
            }

            float time = 0f;
            while (time < length) {
                time += Time.deltaTime;
                yield return null;
            }

            GoToState(AnimationState.Idle, AnimStateParams.Default);
            previewRoutine = null;
        }

        /// <summary>
        /// Only UI mode ticks here, using Unity's fixed step as the tick length.
        /// </summary>
        private void FixedUpdate() {
            if (SelfUpdate)
                // Update network time on FixedUpdate(), only for UI
                UpdateNetworkTime(Time.fixedDeltaTime);
        }

        /// <summary>
        /// Example: with deltaTimeout at 0.04 and a 1/60 step, the loop runs the Animator twice and
        /// leaves about 0.0067 for the next frame.
        /// </summary>
        private void Update() {
            if (enableMoveCurves && !SelfUpdate) {
                var realTimeControl = Driver.FP.One / animatorFramesPerSeconds;
                while (deltaTimeout >= realTimeControl) {
                    deltaTimeout -= realTimeControl;
                    animator.Update(realTimeControl.AsFloat());
                }
            }
        }
    }
}
