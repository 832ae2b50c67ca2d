/*
 * Drives a battle character's visual effects: hit impact prefabs, per-animation effect events and
 * status auras. InitializeFX selects the FX and aura data for the avatar's weapon set and gathers
 * body and weapon materials. LoadFX starts one coroutine per effect event of an animation state,
 * and each one spawns particles, a camera shake or a weapon trail, or animates shader values on a
 * material group. Spawned objects go into auraList and the last shader group into bufffSetType, so
 * HideAllFX can end them and fade the shader out. FixedUpdate runs that fade, places queued ground
 * effects and advances aura curves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.GameObjectExtensions;
using Newtonsoft.Json;
using TaltaTix.Hope.Avatar;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class FXController : MonoBehaviour
    {
        /// <summary>
        /// One inspector entry pairing a weapon set with its FX and aura data; RefreshWeapons picks
        /// the first entry that matches the avatar's weapon set.
        /// </summary>
        [Serializable]
        public struct FXSets
        {
            public AnimationWeaponSet weaponSet;
            public FXData fxDate;
            public AuraData auraData;
        }

        /// <summary>
        /// Source of per-weapon hit data; LoadHitStates looks up the entry for the avatar's weapon
        /// set.
        /// </summary>
        [SerializeField] private HitStatesLibrary hitStatesLib;

        [SerializeField] private AvatarController avatar;
        [SerializeField] private Transform RightHand;
        [SerializeField] private Transform LefttHand;

        [SerializeField] private FXSets[] fxSets;

        /// <summary>
        /// FX data chosen by RefreshWeapons; LoadFX reads its states from here.
        /// </summary>
        private FXData currentFXSet;
        private AuraData curAuraData;

        /// <summary>
        /// Material group being faded out; HideAllFX sets it and FixedUpdate reads it while
        /// isHideFX is true.
        /// </summary>
        private List<Material> matForHide;

        /// <summary>
        /// characterMats holds the body materials followed by the weapon materials, armorMats only
        /// the body ones and weaponMats only the weapon ones. They share the same Material objects,
        /// so a shader change made through one list shows in the others.
        /// </summary>
        private List<Material> characterMats = new List<Material>();
        private List<Material> armorMats = new List<Material>();
        private List<Material> weaponMats = new List<Material>();

        private WeaponFXController weaponFXController;

        private HitStates hitStates;
        private bool isShowAura;
        private bool isHideFX;
        /// <summary>
        /// Holds only the latest weapon trail.
        /// </summary>
        private GameObject trailObj;
        private AuraState curAuraState;
        private EffectState curEffectState;
        private float auraTimer;
        /// <summary>
        /// Current fade value of _FXDriver, climbing toward threshold while isHideFX is set.
        /// </summary>
        private float curFXDriver;
        /// <summary>
        /// Material group last driven by a shader effect or aura; HideAllFX reads it to choose
        /// which materials to fade.
        /// </summary>
        private BuffSetType bufffSetType;
        private AnimationState animationState;

        /// <summary>
        /// Hit type to strength to prefab, rebuilt from hitStates by InitHitStates.
        /// </summary>
        private Dictionary<HitType, Dictionary<HitStrength, GameObject>> HitFXLibrary = new Dictionary<HitType, Dictionary<HitStrength, GameObject>>();
        /// <summary>
        /// Hit direction to avatar FX target, with one table for direct hits and one for blocked
        /// hits.
        /// </summary>
        private Dictionary<HitDirection, FXTarget> targetLibraryDirect = new Dictionary<HitDirection, FXTarget>();
        private Dictionary<HitDirection, FXTarget> targetLibraryBlocked = new Dictionary<HitDirection, FXTarget>();

        /// <summary>
        /// Spawned effects that HideAllFX can end by zeroing their loop duration; the list is
        /// cleared there.
        /// </summary>
        private List<GameObject> auraList = new List<GameObject>();
        /// <summary>
        /// Parallel to GroundEffectList: index i holds the remaining time for entry i, so both
        /// lists are always added to and removed from together.
        /// </summary>
        private List<float> timerList = new List<float>();
        private List<GroundEffect> GroundEffectList = new List<GroundEffect>();

        /// <summary>
        /// Driver value at which a fade counts as done; HideAllFX treats a driver strictly between
        /// 0 and this value as an effect still showing.
        /// </summary>
        private float threshold = 1f;
        /// <summary>
        /// Window in seconds during which a queued ground effect may still spawn.
        /// </summary>
        const float groundTimeToEffect = 0.3f;
        /// <summary>
        /// Delay before a new aura starts when a fade is under way.
        /// </summary>
        const float hideTime = 0.3f;

        /// <summary>
        /// Shader property names written by MaterialsValueSetting and MaterialCurveSetting.
        /// </summary>
        const string shaderFXTexture = "_FXTexture";
        const string shaderFXDriver = "_FXDriver";
        const string shaderFXRimPow = "_RimPow";
        const string shaderFXRimBrightness = "_RimBrightness";
        const string shaderFXIndexOfGrad = "_IndexOfGrad";
        const string shaderFXTimeSpeed = "_TimeSpeed";
        const string shaderFXVert = "_Vert";
        const string shaderFillColor = "_Color";

        /// <summary>
        /// Raised after an event effect, ground effect, camera shake or trail is spawned, with the
        /// current effect state, the event and the new object; hit impact and aura prefabs don't
        /// raise it.
        /// </summary>
        public event Action<EffectState, AnimationEffectEvent, GameObject> FXInstantiated;

        /// <summary>
        /// Selects the weapon's FX data on every call but collects materials only once, because the
        /// early return fires once characterMats has entries. Needs avatar assigned, since
        /// RefreshWeapons reads its weapon set.
        /// </summary>
        public void InitializeFX()
        {
            RefreshWeapons();
        
            // Body material count, used as the insert index so weapon materials come after the
            // body ones in characterMats.
            int countMatForCharacter = GetComponent<Renderer>().materials.Length;

            if (characterMats.Count > 0)
                return;
        
            foreach (var mat in GetComponent<Renderer>().materials)
            {
                armorMats.Add(mat);
                characterMats.Add(mat);
            }
        
            // The right-hand weapon material goes first. Example: 3 body materials with SAS give
            // characterMats [b0, b1, b2, right, left] and weaponMats [right, left].
            weaponMats.Insert(0, RightHand.GetComponentInChildren<WeaponFXController>().weaponObj.GetComponent<MeshRenderer>().material);
            characterMats.Insert(countMatForCharacter, RightHand.GetComponentInChildren<WeaponFXController>().weaponObj.GetComponent<MeshRenderer>().material);

            // Only the SAS weapon set adds a left-hand weapon material.
            if(GetComponent<AnimationController>().WeaponSet == AnimationWeaponSet.SAS)
            {
                weaponMats.Insert(1, LefttHand.GetComponentInChildren<WeaponFXController>().weaponObj.GetComponent<MeshRenderer>().material);
                characterMats.Insert(countMatForCharacter + 1, LefttHand.GetComponentInChildren<WeaponFXController>().weaponObj.GetComponent<MeshRenderer>().material);
            }
        }

        #region Hit
        /// <summary>
        /// Must run before PlayHitFX, because it assigns avatar from this object and fills the hit
        /// tables. The library indexer throws if no HitStates exists for the weapon set.
        /// </summary>
        public void LoadHitStates()
        {
            avatar = GetComponent<AvatarController>();
            hitStates = hitStatesLib.HitStatesLookup[avatar.WeaponType.WeaponSet];
            InitHitStates();
        }

        /// <summary>
        /// Clears and rebuilds the three tables; Dictionary.Add throws if the asset repeats a hit
        /// type, a strength within one type, or a direction.
        /// </summary>
        private void InitHitStates()
        {
            HitFXLibrary.Clear();
            targetLibraryBlocked.Clear();
            targetLibraryDirect.Clear();
            foreach (HitStates.HitFXLib hitFXLib in hitStates.Lib)
            {
                HitFXLibrary.Add(hitFXLib.TypeOfHit, new Dictionary<HitStrength, GameObject>());
                foreach (HitStates.HitFXPrefab prefabContainer in hitFXLib.FXPrefabs)
                {
                    HitFXLibrary[hitFXLib.TypeOfHit].Add(prefabContainer.HitStr, prefabContainer.FXGO);
                }
            }

            List<HitStates.DirectionTargets> blockedTargets = hitStates.BlockedHitTargets;
            List<HitStates.DirectionTargets> directTargets = hitStates.DirectHitTargets;

            foreach (HitStates.DirectionTargets blockTarget in blockedTargets)
            {
                targetLibraryBlocked.Add(blockTarget.HitDir, blockTarget.FXTgt);
            }

            foreach (HitStates.DirectionTargets directTarget in directTargets)
            {
                targetLibraryDirect.Add(directTarget.HitDir, directTarget.FXTgt);
            }
        }

        /// <summary>
        /// Runs PlayHitFX after delay seconds on a coroutine.
        /// </summary>
        public void PlayHitFXDelayed(AnimStateParams p, StatusEffectType statusEffectType, float delay)
        {
            this.StartSafeCoroutine(PlayHitFXDelayedRoutine(p, statusEffectType, delay));
        }
        
        private IEnumerator PlayHitFXDelayedRoutine(AnimStateParams p, StatusEffectType statusEffectType, float delay)
        {
            yield return new WaitForSeconds(delay);
            PlayHitFX(p, statusEffectType);
        }

        /// <summary>
        /// Later checks override earlier ones, so the priority is Unstoppable, Stun, Cursed,
        /// Blocked, Deadly, then Normal. Example: a blocked killing blow under Curse becomes
        /// Cursed, so it uses the direct-hit target table.
        /// </summary>
        public void PlayHitFX(AnimStateParams param, StatusEffectType status = null)
        {
            HitType typeOfHit = HitType.Normal;
            if (param.IsKillingBlow)
                typeOfHit = HitType.Deadly;

            if (param.IsBlocking)
                typeOfHit = HitType.Blocked;
            
            if (status == StatusEffectType.Curse)
                typeOfHit = HitType.Cursed;

            if (status == StatusEffectType.Stun)
                typeOfHit = HitType.Stun;

            if (status == StatusEffectType.Unstoppable)
                typeOfHit = HitType.Unstoppable;
            
            FXTarget target = getFxTarget(param.Direction, typeOfHit);
            GameObject Prefab = getFXGO(typeOfHit, param.Strength);

            // Spawned unparented at the target's world position and removed after 3 seconds.
            Transform fxTarget = avatar.FXTargetLookup[target];
            GameObject fx = Instantiate(Prefab, fxTarget.position, Quaternion.identity);
            Destroy(fx, 3f);

            // A hit interrupts what is running: it ends looping FX and may start a shader fade.
            HideAllFX(true);
        }

        /// <summary>
        /// Only Blocked uses the blocked-target table; every other hit type uses the direct one.
        /// </summary>
        private FXTarget getFxTarget(HitDirection dir, HitType type)
        {
            return type == HitType.Blocked ? targetLibraryBlocked[dir] : targetLibraryDirect[dir];
        }

        /// <summary>
        /// Falls back to the HitStrength.None prefab when the type has no entry for this strength;
        /// a hit type missing from the table throws.
        /// </summary>
        private GameObject getFXGO(HitType type, HitStrength str)
        {
            return HitFXLibrary[type].ContainsKey(str) ? HitFXLibrary[type][str] : HitFXLibrary[type][HitStrength.None];
        }
        #endregion
    
        #region Load FX
        /// <summary>
        /// animationState still holds the previous state here, so leaving FirstAid ends its FX
        /// before the new state is applied.
        /// </summary>
        public void LoadFX( AnimationState currentAnimationState)
        {
            if (animationState == AnimationState.FirstAid)
                HideAllFX(true);

            // The state is stored even when the current FX data has no effects for it.
            animationState = currentAnimationState;

            if(!currentFXSet.FXStatesLookup.ContainsKey(currentAnimationState))
                return;
        
            curEffectState = currentFXSet.FXStatesLookup[currentAnimationState];

            // Each event gets its own coroutine, so events run side by side, each after its own
            // Timing delay.
            for (int i = 0; i < curEffectState.animationEffectEvent.Count; i++)
            {
                this.StartSafeCoroutine(ImplementEffect(i));
            }
        }

        /// <summary>
        /// Takes the first fxSets entry whose weapon set matches the avatar's; if none matches, the
        /// previous FX and aura data stay.
        /// </summary>
        private void RefreshWeapons()
        {
            foreach (var weaponFX in fxSets)
            {
                if (weaponFX.weaponSet == avatar.WeaponType.WeaponSet)
                {
                    currentFXSet = weaponFX.fxDate;
                    curAuraData = weaponFX.auraData;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy; unknown values fall back to armorMats.
        /// </summary>
        private List<Material> Matset(BuffSetType buffsetType)
        {
            switch (buffsetType)
            {
                case BuffSetType.ArmorBuff:
                    return armorMats;
                case BuffSetType.WeaponBuff:
                    return weaponMats;
                case BuffSetType.Everything:
                    return characterMats;
                default:
                    return armorMats;
            }
        }

        /// <summary>
        /// Reads the event before the delay; the rest runs after effectEvent.Timing seconds.
        /// </summary>
        private IEnumerator ImplementEffect(int indexEvent)
        {
            AnimationEffectEvent effectEvent = curEffectState.animationEffectEvent[indexEvent];
            yield return new WaitForSeconds(effectEvent.Timing);
        
            switch (effectEvent.fxType)
            {
                case FXType.ParticleFX:
                    FXInstantiation(effectEvent);
                    break;
                case FXType.ShaderFX:

                    // Remembered so a later HideAllFX fades this same material group.
                    bufffSetType = effectEvent.buffSet;
                    int keyCount = effectEvent.driverCurve.keys.Length;

                    // A curve without keys has no end time, so the effect is skipped.
                    if (keyCount == 0)
                        yield break;
                
                    foreach (var mat in Matset(effectEvent.buffSet))
                    {
                        // Static values are set once; the loop below then animates the driver and
                        // rim values.
                        MaterialsValueSetting(mat, effectEvent.FXTexture, effectEvent.IndexOfGrad, effectEvent.TimeSpeed, effectEvent.FillColor, effectEvent.isVerticalGradient ? 1 : 0);
                    }

                    float elapsed = 0f;

                    // Runs until the time of the curve's last key. Example: a last key at 1.2 s
                    // gives about 72 frames at 60 fps. elapsed grows before each evaluation, so
                    // the final frame may evaluate slightly past the last key.
                    while (elapsed < effectEvent.driverCurve.keys[keyCount-1].time)
                    {
                        elapsed += Time.deltaTime;

                        foreach (var mat in Matset(effectEvent.buffSet))
                        {
                            MaterialCurveSetting(mat, effectEvent.driverCurve.Evaluate(elapsed), effectEvent.RimPow.Evaluate(elapsed), effectEvent.RimBrightness.Evaluate(elapsed));
                        }

                        yield return null;
                    }
                
                    break;
                case FXType.WeaponTrail:
                    TrailSetting(effectEvent);
                    break;
                case FXType.CameraShake:
                    CameraShakeSetting(effectEvent);
                    break;
            }
        }
        #endregion
    
        #region Effect Setting
    
        /// <summary>
        /// Spawns the shake prefab unparented and copies the event's shake settings onto its
        /// FXCameraShake component.
        /// </summary>
        private void CameraShakeSetting(AnimationEffectEvent effectEvent)
        {
            if (effectEvent.effect == null)
                return;
            
            GameObject fxShake = Instantiate(effectEvent.effect);
            var FXscript = fxShake.GetComponent<FXCameraShake>();
            FXscript.Speed = effectEvent.Speed;
            FXscript.Magnitude = effectEvent.Magnitude;
            FXscript.ShakeCurve = effectEvent.ShakeCurve;
            FXscript.DistanceForce = effectEvent.DistanceForce;
            FXscript.RotationDamper = effectEvent.RotationDamper;
            FXInstantiated?.Invoke(curEffectState, effectEvent, fxShake);
        }
    
        /// <summary>
        /// Needs an effect and at least one target.
        /// </summary>
        private void FXInstantiation(AnimationEffectEvent effectEvent)
        {
            if (effectEvent.effect == null)
            {
                return;
            }

            if (effectEvent.fxTargestList == null || effectEvent.fxTargestList.Length == 0)
            {
                return;
            }

            // Elevation-gated effects use only the first target and are queued for FixedUpdate
            // instead of being spawned now.
            if(effectEvent.InstantiateByElevation)
            {
                avatar.FXTargetLookup.TryGetValue(effectEvent.fxTargestList[0], out Transform parentTransform);
                GroundEffectSetting(effectEvent, parentTransform);
                return;
            }
        
            foreach (var fxTarget in effectEvent.fxTargestList)
            {
                // A target missing from the avatar's lookup leaves parentTransform null.
                avatar.FXTargetLookup.TryGetValue(fxTarget, out Transform parentTransform);
                GameObjectInstantiation(effectEvent, parentTransform);
            }
        }

        #region Ground Effect
        /// <summary>
        /// Queues the event with a fresh groundTimeToEffect window; FixedUpdate spawns it once the
        /// target reaches ground height.
        /// </summary>
        private void GroundEffectSetting(AnimationEffectEvent effectEvent, Transform parentTransform)
        {
            GroundEffect fXGroundData = new GroundEffect();
            fXGroundData.groundEffectEvent = effectEvent;
            fXGroundData.GroundEffectTransform = parentTransform;
            GroundEffectList.Add(fXGroundData);
            timerList.Add(groundTimeToEffect);
        }

        struct GroundEffect
        {
            public Transform GroundEffectTransform;
            public AnimationEffectEvent groundEffectEvent;
        }
        #endregion

        #region Instantiate effects
        /// <summary>
        /// Two placement modes: parented to the target with a local rotation, or placed in world
        /// space with the character's rotation plus an offset.
        /// </summary>
        private void GameObjectInstantiation(AnimationEffectEvent effectEvent, Transform parentTransform)
        {
            GameObject fxGo = null;

            if (effectEvent.AsChild || effectEvent.isLocalRotation)
            {
                fxGo = Instantiate(effectEvent.effect, parentTransform);
                fxGo.transform.localRotation = Quaternion.Euler(effectEvent.effectLocalRotation.x, effectEvent.effectLocalRotation.y, effectEvent.effectLocalRotation.z);
                var durationScript = fxGo.GetComponent<FXDuration>();
                
                // Without an FXDuration the object is left as spawned: not tracked, not scaled and
                // not announced.
                if(durationScript == null)
                    return;

                if(effectEvent.isLocalRotation)
                {
                    // Unparenting keeps the world pose taken from the target, so the effect starts
                    // there but stops following it.
                    fxGo.transform.parent = null;
                }
                else if(effectEvent.InstantiateOnTheGround)
                {
                    // Ground-pinned child: FXDuration detaches it in Start and keeps it at y = 0
                    // under the target.
                    durationScript.isUndergrand = true;
                }
                
                durationScript.loopDuration = effectEvent.loopDuration;
                durationScript.durationAfterLoop = effectEvent.durationAfterLoop;
            }
            else
            {
                // Euler angles are added per axis. Example: a character yaw of 90 and an offset y
                // of 45 give a world yaw of 135.
                float x = transform.rotation.eulerAngles.x + effectEvent.effectWorldRotation.x;
                float y = transform.rotation.eulerAngles.y + effectEvent.effectWorldRotation.y;
                float z = transform.rotation.eulerAngles.z + effectEvent.effectWorldRotation.z;

                fxGo = Instantiate(effectEvent.effect, InstantiationPos(effectEvent, parentTransform), Quaternion.Euler(x, y, z));
            
                var durationScript = fxGo.GetComponent<FXDuration>();
                
                if(durationScript == null)
                    return;
                
                durationScript.loopDuration = effectEvent.loopDuration;
                durationScript.durationAfterLoop = effectEvent.durationAfterLoop;
            }

            auraList.Add(fxGo);
            // This sets localScale, so for an object still parented it is relative to the target's
            // scale.
            fxGo.transform.localScale = new Vector3(effectEvent.effectScale, effectEvent.effectScale, effectEvent.effectScale);
            FXInstantiated?.Invoke(curEffectState, effectEvent, fxGo);
        }

        /// <summary>
        /// Drops the target onto the ground plane when InstantiateOnTheGround is set. Example: a
        /// target at (2, 1.3, 5) gives (2, 0, 5).
        /// </summary>
        private Vector3 InstantiationPos(AnimationEffectEvent effectEvent, Transform topPos)
        {
            if(effectEvent.InstantiateOnTheGround)
            {
                return new Vector3(topPos.position.x, 0, topPos.position.z);
            }
            else
            {
                return topPos.position;
            }
        }
        #endregion

        #region Trail setting
        /// <summary>
        /// Uses the first two targets: the first as the trail's end point and parent, the second as
        /// its start point.
        /// </summary>
        private void TrailSetting(AnimationEffectEvent effectEvent)
        {
            if (effectEvent.fxTargestList == null || effectEvent.fxTargestList.Length == 0)
            {
                return;
            }

            avatar.FXTargetLookup.TryGetValue(effectEvent.fxTargestList[0], out Transform topTarget);
            avatar.FXTargetLookup.TryGetValue(effectEvent.fxTargestList[1], out Transform bottomTarget);

            // Replaces trailObj, so HideAllFX only shortens the most recent trail.
            trailObj = Instantiate(effectEvent.effect, topTarget);
            var trail = trailObj.GetComponent<XftWeapon.XWeaponTrail>();
            trail.TrailDuration = effectEvent.trailDuration;
            trail.PointEnd = topTarget;
            trail.PointStart = bottomTarget;
            FXInstantiated?.Invoke(curEffectState, effectEvent, trailObj);
        }
        #endregion

        #endregion

        #region Aura

        /// <summary>
        /// HideAllFX may start a shader fade. In that case the new aura waits hideTime before it
        /// begins, and its curves advance in FixedUpdate only after the fade has finished.
        /// </summary>
        public void ShowAura(StatusEffectType status)
        {
            HideAllFX(true);

            if(isHideFX)
                this.StartSafeCoroutine(WaitNewAura(hideTime, status));
            else
                this.StartSafeCoroutine(WaitNewAura(0, status));
        }

        private void FixedUpdate()
        {
            if(GroundEffectList.Count != 0)
            {
                // Each queued ground effect counts down its window by the fixed step. Example: 0.3
                // s at a 0.02 s step allows 15 checks for the target to reach y <= 0; if it never
                // does, the entry is dropped without spawning.
                for (int i = 0; i < GroundEffectList.Count; i++)
                {
                    timerList[i] -= Time.fixedDeltaTime;
                    
                    if (timerList[i] > 0)
                    {
                        if(GroundEffectList[i].GroundEffectTransform.position.y <= 0)
                        {
                            GameObject fxGo = null;
                            FXDuration durationScript;
                            // Parented ground effects are pinned to the ground by FXDuration; the
                            // other kind is placed at y = 0 with the character's rotation plus the
                            // offset.
                            if(GroundEffectList[i].groundEffectEvent.AsChild)
                            {
                                fxGo = Instantiate(GroundEffectList[i].groundEffectEvent.effect, GroundEffectList[i].GroundEffectTransform);
                                fxGo.transform.localRotation = Quaternion.Euler(GroundEffectList[i].groundEffectEvent.effectLocalRotation.x, GroundEffectList[i].groundEffectEvent.effectLocalRotation.y, GroundEffectList[i].groundEffectEvent.effectLocalRotation.z);
                                durationScript = fxGo.GetComponent<FXDuration>();
                                durationScript.isUndergrand = true;
                            }
                            else
                            {
                                float x = transform.rotation.eulerAngles.x + GroundEffectList[i].groundEffectEvent.effectWorldRotation.x;
                                float y = transform.rotation.eulerAngles.y + GroundEffectList[i].groundEffectEvent.effectWorldRotation.y;
                                float z = transform.rotation.eulerAngles.z + GroundEffectList[i].groundEffectEvent.effectWorldRotation.z;

                                fxGo = Instantiate(GroundEffectList[i].groundEffectEvent.effect, new Vector3(GroundEffectList[i].GroundEffectTransform.position.x, 0, GroundEffectList[i].GroundEffectTransform.position.z), Quaternion.Euler(x, y, z));
                                durationScript = fxGo.GetComponent<FXDuration>();
                            }

                            fxGo.transform.localScale = new Vector3(GroundEffectList[i].groundEffectEvent.effectScale, GroundEffectList[i].groundEffectEvent.effectScale, GroundEffectList[i].groundEffectEvent.effectScale);
                            auraList.Add(fxGo);
                            durationScript.loopDuration = GroundEffectList[i].groundEffectEvent.loopDuration;
                            durationScript.durationAfterLoop = GroundEffectList[i].groundEffectEvent.durationAfterLoop;
                            FXInstantiated?.Invoke(curEffectState, GroundEffectList[i].groundEffectEvent, fxGo);

                            // Removed together so index i still matches in both lists.
                            GroundEffectList.RemoveAt(i);
                            timerList.RemoveAt(i);
                        }                        
                    }
                    else
                    {
                        GroundEffectList.RemoveAt(i);
                        timerList.RemoveAt(i);                
                    }
                }
            }

            if (isHideFX)
            {
                // The driver is advanced inside the loop, so each material in the group raises it
                // and receives a different value. Example: 2 materials and a 0.02 s step add 0.004
                // each, 0.008 per step, so fading from 0.5 to 1 takes about 63 steps.
                foreach (var mat in matForHide)
                {
                    mat.SetFloat(shaderFXDriver, curFXDriver += Time.fixedDeltaTime * 0.2f);
                }

                if (curFXDriver >= threshold)
                {
                    isHideFX = false;
                }
            }

            // Aura curves advance only while no fade is running; the aura ends after the last key
            // of its driver curve.
            if (isShowAura && !isHideFX)
            {
                auraTimer += Time.fixedDeltaTime;

                foreach (var auraMat in Matset(curAuraState.buffSet))
                {
                    MaterialCurveSetting(auraMat, curAuraState.driverCurve.Evaluate(auraTimer), curAuraState.RimPow.Evaluate(auraTimer), curAuraState.RimBrightness.Evaluate(auraTimer));
                }
            
                if (auraTimer > curAuraState.driverCurve.keys[curAuraState.driverCurve.keys.Length-1].time)
                {
                    isShowAura = false;
                }
            
                return;
            }
        }
    
        /// <summary>
        /// Reads the driver from the first material of the last used group. A value strictly
        /// between 0 and threshold means a shader effect is still visible, so a fade starts from
        /// that value and the aura stops; at 0 or at threshold nothing fades.
        /// </summary>
        public void HideAllFX(bool isStopAllCoroutiness)
        {
            curFXDriver = Matset(bufffSetType)[0].GetFloat(shaderFXDriver);
            
            if (curFXDriver > 0f && curFXDriver < threshold)
            {
                matForHide = Matset(bufffSetType);
                isHideFX = true;
                isShowAura = false;
            }            
        
        
            if(isStopAllCoroutiness)
            {
                StopAllCoroutines();

                if (auraList.Count != 0)
                {
                    foreach (var item in auraList)
                    {
                        if (item == null)
                            continue;

                        // A loop duration of 0 makes FXDuration stop the particle loops and
                        // destroy the object after durationAfterLoop. Entries already destroyed
                        // compare equal to null and are skipped.
                        item.GetComponent<FXDuration>().loopDuration = 0;
                    }

                    auraList.Clear();
                }

                if (trailObj != null)
                {
                    // The trail is not destroyed here; its duration is only cut to zero.
                    trailObj.GetComponent<XftWeapon.XWeaponTrail>().TrailDuration = 0;
                }
            }
        }
    
        /// <summary>
        /// Checks whether the current aura data has an entry for this status.
        /// </summary>
        public bool HasAura(StatusEffectType status)
        {
            return curAuraData.AuraStatuesLookup.ContainsKey((SerializableStatusEffectType)status);
        }
    
        /// <summary>
        /// The status is checked before the wait, so an unknown status ends at once.
        /// </summary>
        private IEnumerator WaitNewAura(float waitTime, StatusEffectType status)
        {
            if (!HasAura(status))
            {
                yield break;
            }

            yield return new WaitForSeconds(waitTime);

            isShowAura = true;
            auraTimer = 0f;
            curAuraState = curAuraData.AuraStatuesLookup[(SerializableStatusEffectType)status];
            // Points later fades at the aura's material group.
            bufffSetType = curAuraState.buffSet;
        
            for (int i = 0; i < curAuraState.auraPrefabsSetting.Count; i++)
            {
                foreach (var fxTarget in curAuraState.auraPrefabsSetting[i].fxTargestList)
                {
                    avatar.FXTargetLookup.TryGetValue(fxTarget, out Transform parentTransform);

                    GameObject curFxGo = null;

                    // Each prefab is spawned under every target it lists and tracked in auraList;
                    // a missing target gives a null parent.
                    curFxGo = Instantiate(curAuraState.auraPrefabsSetting[i].effect, parentTransform);
                    auraList.Add(curFxGo);


                    curFxGo.transform.localScale = new Vector3(curAuraState.auraPrefabsSetting[i].effectScale, curAuraState.auraPrefabsSetting[i].effectScale, curAuraState.auraPrefabsSetting[i].effectScale);
                    curFxGo.transform.localRotation = Quaternion.Euler(curAuraState.auraPrefabsSetting[i].effectRotation.x, curAuraState.auraPrefabsSetting[i].effectRotation.y, curAuraState.auraPrefabsSetting[i].effectRotation.z);
                }
            }

            // Static shader values are set once here; FixedUpdate drives the curves from an
            // auraTimer of 0.
            foreach (var auramat in Matset(curAuraState.buffSet))
            {
                MaterialsValueSetting(auramat, curAuraState.FXTexture, curAuraState.IndexOfGrad, curAuraState.TimeSpeed, curAuraState.FillColor, curAuraState.isVerticalGradient ? 1 : 0);
            }
        }

        #endregion
    
        #region Set Values in shader
        /// <summary>
        /// Per-effect constants; the vertical-gradient flag is passed as 1 or 0.
        /// </summary>
        private void MaterialsValueSetting(Material currentMat, Texture FXTexture, int IndexOfGrad, float TimeSpeed, Color FillColor, int isVerticalGradient)
        {
            currentMat.SetTexture(shaderFXTexture, FXTexture);
            currentMat.SetInt(shaderFXIndexOfGrad, IndexOfGrad);
            currentMat.SetFloat(shaderFXTimeSpeed, TimeSpeed);
            currentMat.SetColor(shaderFillColor, FillColor);
            currentMat.SetInt(shaderFXVert, isVerticalGradient);
        }

        /// <summary>
        /// Time-varying values, written every frame or physics step while an effect or aura plays.
        /// </summary>
        private void MaterialCurveSetting(Material currentMat, float FXDriver, float RimPow, float RimBrightness)
        {
            currentMat.SetFloat(shaderFXDriver, FXDriver);
            currentMat.SetFloat(shaderFXRimPow, RimPow);
            currentMat.SetFloat(shaderFXRimBrightness, RimBrightness);
        }
        #endregion
    
    }
}
