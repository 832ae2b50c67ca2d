// The battle's part of the scenes and prefabs, built in code: the battle rig that the Loader scene keeps
// (BattleController with its Photon peer and gameplay holder, MainGameplayManager with the battle camera), the
// player prefab that TrueSync and the single-player manager spawn, the avatar prefab AvatarManager dresses, with
// the move states of each weapon set (the timing data Unity keeps in animation assets), and the "Battle" scene.
using System;
using System.Collections.Generic;
using System.Linq;
using Battle;
using TaltaTix.Hope.Avatar;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.UI.BattleFlow.Battle;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.CardManagement;
using TaltaTix.UI.CardManagement;
using TrueSync;
using UnityEngine;
using UnityEngine.Headless;
using AnimationEvent = TaltaTix.Hope.Battle.AnimationEvent;
using AnimationState = TaltaTix.Hope.Battle.AnimationState;

namespace Hope.Start
{
    /// <summary>
    /// Builds the battle's objects in code in place of scene, prefab and animation assets. Register
    /// adds the avatar prefab under AvatarManager's path and a builder for the "Battle" scene that
    /// makes a tagged main camera. BuildRig makes the gameplay manager, battle controller and
    /// status-effect manager inactive, sets their fields, then activates them. The avatar prefab
    /// carries one move-state set per weapon set, and MoveState builds each state from the shared
    /// timing constants through Curve and Events. FillBattleDialog and FillBattleResultDialog are
    /// the entries that Prefabs' Wiring table runs on those dialogs' prefabs.
    /// </summary>
    public static class Battle
    {
        /// <summary>
        /// Name under which Register adds the scene builder; public so other code can ask for the
        /// scene by the same string.
        /// </summary>
        public const string Scene = "Battle";
        /// <summary>
        /// How many slot placeholders FillBattleDialog puts under each card panel, named slot1 to
        /// slot4.
        /// </summary>
        private const int CardSlots = 4;

        // Seconds: each move's length, when an attack's hit lands and a defence takes hold.
        private static readonly FP MoveLength = FP.One;
        /// <summary>
        /// 0.4 s into a move: every attacking state gets its HitStart here and its HitEnd at 0.4 +
        /// 0.1 = 0.5 s.
        /// </summary>
        private static readonly FP HitTime = FP.One * 4 / 10;
        /// <summary>
        /// 0.1 s serves four purposes: when blocks and dodges take hold, the width of an attack's
        /// hit window, the margin before MoveLength at which dodges and parries end (1 − 0.1 = 0.9
        /// s), and the length of a looped state's pre and post curves.
        /// </summary>
        private static readonly FP DefenceTime = FP.One / 10;
        /// <summary>
        /// The same range goes on every move state and on each attack's HitStart event, so the two
        /// cannot disagree.
        /// </summary>
        private static readonly FP AttackRange = 2;
        // Where a hit from each direction lands on the body; a blocked hit lands on the weapon.
        private static readonly Dictionary<HitDirection, FXTarget> HitTargets = new Dictionary<HitDirection, FXTarget>
        {
            [HitDirection.Down] = FXTarget.StomachFront, [HitDirection.Up] = FXTarget.Head, [HitDirection.Left] = FXTarget.ShoulderSideL,
            [HitDirection.Right] = FXTarget.ShoulderSideR, [HitDirection.Middle] = FXTarget.ChestFront, [HitDirection.None] = FXTarget.Chest,
        };
        /// <summary>
        /// MoveState makes these the looped subclass with pre and post curves, and Events gives
        /// them no SupportActivate event.
        /// </summary>
        private static readonly AnimationState[] LoopedStates =
        {
            AnimationState.Idle, AnimationState.IdleUI, AnimationState.WalkForward, AnimationState.WalkBackward,
            AnimationState.Block, AnimationState.DefensivePosture,
        };

        /// <summary>
        /// Only registers: the avatar prefab is built right away, while the scene is passed as a
        /// builder rather than built here.
        /// </summary>
        public static void Register()
        {
            // Registered under AvatarManager's own path constant, so a lookup by that path finds
            // this prefab.
            Engine.RegisterPrefab(AvatarManager.AvatarPrefabPath, AvatarPrefab());
            Engine.RegisterScene(Scene, () =>
            {
                // Tagged MainCamera so that Unity's Camera.main returns this camera.
                GameObject camera = new GameObject("Main Camera");
                camera.tag = "MainCamera";
                camera.AddComponent<Camera>();
                camera.AddComponent<Animator>();
                // The container is filled only after the Camera and Animator are on the object.
                Placeholders.Fill(camera.AddComponent<CameraAnimatorContainer>());
            });
        }

        // The Loader scene's battle objects, kept for the whole game as the menu's battle buttons reach them.
        public static IEnumerable<Component> BuildRig()
        {
            // The false argument pairs with SetActive(true) at the end of this block: the object
            // stays inactive while its fields are set, so Unity does not wake its components
            // before then.
            MainGameplayManager gameplay = Engine.CreatePlaceholder<MainGameplayManager>(false);
            // The camera controller goes on the gameplay manager's own object and is set up before
            // that object is activated.
            BattleCameraController camera = gameplay.gameObject.AddComponent<BattleCameraController>();
            SpecialCameraPositionProvider specialCamera = Engine.CreatePrefab<SpecialCameraPositionProvider>();
            // The special camera is a prefab of its own whose Animator runs the controller loaded
            // from Resources at Battle/SpecialCamera.
            specialCamera.gameObject.AddComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Battle/SpecialCamera");
            // SetField writes the serialized field by name; the camera controller receives the
            // prefab, not a copy placed in a scene.
            Placeholders.SetField(camera, "specialCameraPrefab", specialCamera);
            // Each camera mode's settings, at a camera's default clip planes.
            Placeholders.SetField(camera, "cameraModeSettingsArray", Enum.GetValues(typeof(CameraMode)).Cast<CameraMode>().Select(mode =>
            {
                // One settings object per CameraMode member, in enum order, each knowing its mode.
                CameraModeSettings settings = new CameraModeSettings();
                Placeholders.SetField(settings, "mode", mode);
                Placeholders.SetField(settings, "nearClip", 0.3f);
                Placeholders.SetField(settings, "farClip", 1000f);
                return settings;
            }).ToArray());
            // Fill comes after the explicit SetField calls, as in Prefabs.Child, so the blanks
            // only take the fields still unset.
            Placeholders.Fill(camera);
            // Activated only now, with camera controller, special camera and mode settings in
            // place.
            gameplay.gameObject.SetActive(true);

            // Made inactive too, until its gameplay holder has the player prefab.
            BattleController controller = Engine.CreatePlaceholder<BattleController>(false);
            // The holder is read back from the controller's field, so it is the very object the
            // placeholder already holds.
            BattleGameplayHolder holder = (BattleGameplayHolder)Prefabs.Field(controller, "gameplayHolder");
            // Link stores the player prefab's transform and destroys the blank that held the field
            // before.
            Prefabs.Link(holder, "playerPrefab", PlayerPrefab().transform);
            controller.gameObject.SetActive(true);
            // The status-effect manager follows the same order: inactive, wired with its icon
            // prefab, then activated.
            StatusEffectManager statusEffects = Engine.CreatePlaceholder<StatusEffectManager>(false);
            Prefabs.Link(statusEffects, "iconPrefab", Engine.CreatePrefab<StatusEffectIcon>());
            statusEffects.gameObject.SetActive(true);
            // The three roots, in this order, for the Loader scene to keep.
            return new Component[] { gameplay, controller, statusEffects };
        }

        // The battle dialog's card panels lay their card holders over slot placeholders, one per card in hand; the tips
        // of the health bars fade through a canvas group; the replay panel shows only in replays.
        public static void FillBattleDialog(Component dialog)
        {
            // Wiring calls this only for BattleDialog, so the cast holds; by then Create's
            // per-component pass has already made each card panel's cardHolderPrefab from the
            // Templates table.
            BattleDialog battleDialog = (BattleDialog)dialog;
            ((Component)Prefabs.Field(battleDialog, "replayPanel")).gameObject.SetActive(false);
            // Every HpBar under the dialog is visited, but only the bar's direct children whose
            // names end in TipFX get a CanvasGroup.
            foreach (HpBar bar in battleDialog.GetComponentsInChildren<HpBar>())
            {
                foreach (Transform tip in bar.transform.Cast<Transform>().Where(child => child.name.EndsWith("TipFX")))
                {
                    tip.gameObject.AddComponent<CanvasGroup>();
                }
            }
            // Both sides get identical setup, the player's panel first.
            foreach (CardPanel panel in new[] { battleDialog.PlayerCardPanel, battleDialog.OpponentCardPanel })
            {
                Component template = (Component)Prefabs.Field(panel, "cardHolderPrefab");
                // Every CardHolder in the template, nested ones included, gets the same
                // CardUIConfig from Resources.
                foreach (CardHolder holder in template.GetComponentsInChildren<CardHolder>())
                {
                    Placeholders.SetField(holder, "cardUIconfig", Resources.Load<CardUIConfig>("Config/Card/CardUIConfig"));
                }
                foreach (CardProgressBarController progress in template.GetComponentsInChildren<CardProgressBarController>())
                {
                    // A progress bar's card holder is the CardHolder on its parent; GetComponent
                    // gives null when the parent has none.
                    Placeholders.SetField(progress, "cardHolder", progress.transform.parent.GetComponent<CardHolder>());
                }
                // Range(1, CardSlots) yields slot1 to slot4, each a RectTransform child of the
                // panel, stored as the panel's placeholders array in that order.
                Placeholders.SetField(panel, "placeholders", Enumerable.Range(1, CardSlots).Select(slot =>
                {
                    GameObject placeholder = new GameObject("slot" + slot);
                    RectTransform rect = placeholder.AddComponent<RectTransform>();
                    rect.SetParent(panel.transform, false);
                    return rect;
                }).ToArray());
            }
        }

        // The result's score and rewards count up to their values.
        public static void FillBattleResultDialog(Component dialog)
        {
            // Only the dialog's direct children named exactly score or rewardsValue are picked,
            // each getting a SlidingNumber that is then filled.
            foreach (Transform child in dialog.transform.Cast<Transform>().Where(child => child.name == "score" || child.name == "rewardsValue"))
            {
                Placeholders.Fill(child.gameObject.AddComponent<TaltaTix.Hope.UI.BattleFlow.Result.SlidingNumber>());
            }
        }

        /// <summary>
        /// The player prefab carries the TrueSync, single-player and replay controllers beside
        /// PlayerController, all on one object.
        /// </summary>
        private static GameObject PlayerPrefab()
        {
            PlayerController player = Engine.CreatePrefab<PlayerController>();
            foreach (Type type in new[] { typeof(PlayerTrueSyncController), typeof(SinglePlayerController), typeof(PlayerReplayController) })
            {
                // Each controller is filled on its own right after it is added.
                Placeholders.Fill(player.gameObject.AddComponent(type));
            }
            return player.gameObject;
        }

        /// <summary>
        /// Every avatar component goes on one GameObject; the controllers' references to each other
        /// are set by name first, and the object is filled last so the blanks only take what
        /// remains.
        /// </summary>
        private static GameObject AvatarPrefab()
        {
            AvatarController avatar = Engine.CreatePrefab<AvatarController>();
            GameObject go = avatar.gameObject;
            Animator animator = go.AddComponent<Animator>();
            // Animator keeps its Avatar in the serialized field avatarValue, set here to the body
            // avatar from Resources.
            Placeholders.SetField(animator, "avatarValue", Resources.Load<UnityEngine.Avatar>("Avatar/Body"));
            go.AddComponent<TSTransform>();
            // This local named transform is the TransformController, not the object's Transform;
            // AnimationController receives it below.
            TransformController transform = go.AddComponent<TransformController>();
            go.AddComponent<SkinnedMeshRenderer>().material = Resources.Load<Material>("Avatar/Body");
            FXController fx = go.AddComponent<FXController>();
            // The FX controller gets its avatar and the two hands; the left hand goes into the
            // field named LefttHand.
            Placeholders.SetField(fx, "avatar", avatar);
            Placeholders.SetField(fx, "RightHand", Hand(go, "RightHand"));
            Placeholders.SetField(fx, "LefttHand", Hand(go, "LeftHand"));
            // One HitStates per weapon set, in enum order, gathered in one library asset.
            HitStatesLibrary hitStates = ScriptableObject.CreateInstance<HitStatesLibrary>();
            // One particle-system prefab serves every hit type of every weapon set.
            GameObject hitFX = Engine.CreatePrefab<ParticleSystem>().gameObject;
            hitStates.HitStatesList = WeaponSets().Select(set =>
            {
                HitStates states = ScriptableObject.CreateInstance<HitStates>();
                states.Weapon = set;
                // Direct hits land where HitTargets says, e.g. a Down hit on StomachFront and a
                // Middle hit on ChestFront.
                states.DirectHitTargets = HitTargets.Select(target => new HitStates.DirectionTargets { HitDir = target.Key, FXTgt = target.Value }).ToList();
                // Every blocked direction maps to WpnMidR, whatever the direction.
                states.BlockedHitTargets = HitTargets.Keys.Select(direction => new HitStates.DirectionTargets { HitDir = direction, FXTgt = FXTarget.WpnMidR }).ToList();
                // One library entry per HitType member, each holding a single prefab for
                // HitStrength.None.
                states.Lib = Enum.GetValues(typeof(HitType)).Cast<HitType>().Select(type => new HitStates.HitFXLib
                {
                    TypeOfHit = type, FXPrefabs = new List<HitStates.HitFXPrefab> { new HitStates.HitFXPrefab { HitStr = HitStrength.None, FXGO = hitFX } },
                }).ToList();
                return states;
            }).ToList();
            Placeholders.SetField(fx, "hitStatesLib", hitStates);
            // One FX set per weapon set, each with FX data that has no states and a fresh
            // AuraData.
            Placeholders.SetField(fx, "fxSets", WeaponSets()
                .Select(set => new FXController.FXSets
                {
                    weaponSet = set, fxDate = FXData(set), auraData = ScriptableObject.CreateInstance<AuraData>(),
                }).ToArray());
            // The animation controller ties together the avatar, animator, FX controller and
            // TransformController made above.
            AnimationController animation = go.AddComponent<AnimationController>();
            Placeholders.SetField(animation, "avatar", avatar);
            Placeholders.SetField(animation, "animator", animator);
            Placeholders.SetField(animation, "fxController", fx);
            Placeholders.SetField(animation, "transformController", transform);
            // One animator set per weapon set, each with the full list of move states from
            // MoveStates.
            Placeholders.SetField(animation, "animatorSets", WeaponSets()
                .Select(set => new AnimationController.AnimatorSet { weaponSet = set, moveStates = MoveStates(set) }).ToArray());
            go.AddComponent<AnimationSoundPlayer>();
            // Filled last, so the fields set above stay and only the rest get blanks.
            Placeholders.Fill(go);
            return go;
        }

        // No state of the blank avatar plays an effect.
        private static FXData FXData(AnimationWeaponSet set)
        {
            FXData data = ScriptableObject.CreateInstance<FXData>();
            data.WeaponSet = set;
            data.States = new List<EffectState>();
            return data;
        }

        /// <summary>
        /// Enumerates the enum afresh on each call; the three lists built from it share its order.
        /// </summary>
        private static IEnumerable<AnimationWeaponSet> WeaponSets()
        {
            return Enum.GetValues(typeof(AnimationWeaponSet)).Cast<AnimationWeaponSet>();
        }

        // A hand holds the weapon's mesh, whose material the FX controller tints.
        private static Transform Hand(GameObject avatar, string name)
        {
            // The hand is a child of the avatar; its weapon child carries a MeshRenderer with the
            // weapon material and a WeaponFXController whose weaponObj is that child.
            GameObject hand = new GameObject(name);
            hand.transform.SetParent(avatar.transform, false);
            GameObject weapon = new GameObject("weapon");
            weapon.transform.SetParent(hand.transform, false);
            weapon.AddComponent<MeshRenderer>().material = Resources.Load<Material>("Avatar/Weapon");
            weapon.AddComponent<WeaponFXController>().weaponObj = weapon;
            return hand.transform;
        }

        // Every state of a weapon set: attacks hit between HitStart and HitEnd, defences start early, walks move one
        // unit a second, the rest play for MoveLength.
        private static MoveStates MoveStates(AnimationWeaponSet set)
        {
            // One state per AnimationState member except None, in enum order.
            MoveStates states = ScriptableObject.CreateInstance<MoveStates>();
            states.WeaponSet = set;
            states.States = Enum.GetValues(typeof(AnimationState)).Cast<AnimationState>()
                .Where(state => state != AnimationState.None).Select(MoveState).ToList();
            return states;
        }

        private static MoveCurveState MoveState(AnimationState state)
        {
            // Looped states get the looped subclass, which has room for the pre and post curves
            // set below.
            bool looped = LoopedStates.Contains(state);
            MoveCurveState move = looped ? ScriptableObject.CreateInstance<MoveCurveStateLooped>() : ScriptableObject.CreateInstance<MoveCurveState>();
            // +1 unit a second for WalkForward, −1 for WalkBackward, 0 for every other state.
            FP speed = state == AnimationState.WalkForward ? FP.One : state == AnimationState.WalkBackward ? -FP.One : FP.Zero;
            move.State = state;
            move.AttackRange = AttackRange;
            // The clip name is the state's name, e.g. WalkForward.
            move.Curve = Curve(state.ToString(), speed, looped);
            // Events is an iterator; ToList runs it once here and keeps the result.
            move.Events = Events(state).ToList();
            move.SoundEvents = new List<AnimationSoundEvent>();
            if (move is MoveCurveStateLooped loop)
            {
                // Pre and post curves last DefenceTime (0.1 s), do not move, and are named after
                // the state with _Pre and _Post, e.g. Block_Pre.
                loop.PreCurve = Curve(state + "_Pre", FP.Zero, false, DefenceTime);
                loop.PostCurve = Curve(state + "_Post", FP.Zero, false, DefenceTime);
            }
            return move;
        }

        private static IEnumerable<AnimationEvent> Events(AnimationState state)
        {
            // Attacking states get a 0.1 s hit window: HitStart at 0.4 s, marked as the last hit,
            // with range 2, then HitEnd at 0.5 s.
            if (AnimationModifiers.AttackingStates.Contains(state))
            {
                yield return new AnimationEvent { EventType = AnimationEventType.HitStart, Time = HitTime, IsLastHit = true, Range = AttackRange };
                yield return new AnimationEvent { EventType = AnimationEventType.HitEnd, Time = HitTime + DefenceTime };
            }
            // The switch runs for every state, after any hit events above.
            switch (state)
            {
                case AnimationState.Block:
                case AnimationState.DefensivePosture:
                case AnimationState.Flashblock:
                    // Block, DefensivePosture and Flashblock take hold 0.1 s in and get no end
                    // event here.
                    yield return new AnimationEvent { EventType = AnimationEventType.BlockStart, Time = DefenceTime };
                    break;
                case AnimationState.Dodge:
                case AnimationState.FlurryDodge:
                    // A dodge is active from 0.1 s to 0.9 s.
                    yield return new AnimationEvent { EventType = AnimationEventType.DodgeStart, Time = DefenceTime };
                    yield return new AnimationEvent { EventType = AnimationEventType.DodgeEnd, Time = MoveLength - DefenceTime };
                    break;
                case AnimationState.Parry:
                case AnimationState.SimpleParry:
                case AnimationState.PushingParry:
                case AnimationState.AggressiveParry:
                    // A parry marks its midpoint at 0.5 s and ends at 0.9 s.
                    yield return new AnimationEvent { EventType = AnimationEventType.ParryMidpoint, Time = MoveLength / 2 };
                    yield return new AnimationEvent { EventType = AnimationEventType.ParryEnd, Time = MoveLength - DefenceTime };
                    break;
                default:
                    // Any other state that neither attacks nor loops gets SupportActivate at 0.5
                    // s; Idle, IdleUI and the two walks fall here too but, being looped, get no
                    // event.
                    if (!AnimationModifiers.AttackingStates.Contains(state) && !LoopedStates.Contains(state))
                    {
                        yield return new AnimationEvent { EventType = AnimationEventType.SupportActivate, Time = MoveLength / 2 };
                    }
                    break;
            }
        }

        /// <summary>
        /// A length of zero, the default included, means MoveLength, 1 s.
        /// </summary>
        private static AnimCurve Curve(string clip, FP speed, bool looped, FP length = default)
        {
            length = length == FP.Zero ? MoveLength : length;
            FPCurve move = ScriptableObject.CreateInstance<FPCurve>();
            move.ClipName = clip;
            move.IsLooped = looped;
            move.Length = length;
            // Two keyframes with both tangents equal to the speed make a straight line:
            // WalkForward runs from 0 at 0 s to 1 unit at 1 s, WalkBackward to −1, and every other
            // curve stays at 0.
            move.keyframes = new List<KeyFrameTS>
            {
                new KeyFrameTS { time = FP.Zero, value = FP.Zero, inTangent = speed, outTangent = speed },
                new KeyFrameTS { time = length, value = speed * length, inTangent = speed, outTangent = speed },
            };
            // The speed curve is a new blank instance for each curve.
            return new AnimCurve { MoveCurve = move, SpeedCurve = ScriptableObject.CreateInstance<SpeedCurve>() };
        }
    }
}
