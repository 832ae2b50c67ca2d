/*
 * Drives a health bar built on ShaderProgressBar: HP values are divided by MaxHp, clamped to a
 * configured range and passed to the base bar, while tip effects follow the bar's end. SetHpValue
 * animates toward a new value with a coroutine when the object is active and sets it at once
 * otherwise. A material float eases each frame toward a target that the curse and overtime states
 * set. InitHPBar should run first so MaxHp is set before any value is normalised.
 */
using System.Collections;
using TrueSync;
using UnityEngine;

using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.Common
{
    public class HpBar : ShaderProgressBar
    {
        #region SerializedField        
        /// <summary>
        /// Multiplies the tip's offset from the pivot, so left mirrors the tip to the other side of
        /// the bar.
        /// </summary>
        private enum Direction
        {
            left = -1,
            right = 1
        }

        [SerializeField] 
        Direction dir = Direction.left;
        
        [SerializeField] float minProgress;
        [SerializeField] float maxProgress;
        [SerializeField] float duration;
        [SerializeField] float ghostDuration;
        [SerializeField] bool isGhost;
        [SerializeField] bool inactiveOnZero;
        [SerializeField] RectTransform TipFX;
        [SerializeField] RectTransform OvertimeTipFX;
        [SerializeField] float TipVerticalOffset;
        #endregion

        #region Properties
        /// <summary>
        /// Last value shown, used as the starting point when a new animation interrupts one still
        /// running.
        /// </summary>
        float displayValue;
        Coroutine animationRoutine;
        bool isInOverTime;

        public float MaxHp { get; private set; }

        const string fxBlend = "_fxBlend";
        float curFXBlend;
        #endregion

        #region Public
        public void InitHPBar(float maxHP, float hp)
        {
            SetMaxHp(maxHP);
            SetHPProgressBar(hp);
            TipFX.gameObject.SetActive(true);
            OvertimeTipFX.gameObject.SetActive(false);
        }

        public void SetMaxHp(float max)
        {
            MaxHp = max;
        }

        public void SetHpValue(float value, BattleActionTransaction transaction)
        {           
            if (transaction != null)
                Debug.Assert(transaction.ChangingHP != FP.Zero, "Invalid transaction type");

            // In case the hp bar Animation is configed on disable. 
            if (!gameObject.activeInHierarchy)
            {
                SetHPProgressBar(value);
            }
            else
            {
                if (animationRoutine != null)
                {
                    // Stopping the old routine keeps two animations from writing the bar at once;
                    // the new one starts from displayValue.
                    StopCoroutine(animationRoutine);
                }
                animationRoutine = StartCoroutine(AnimateHpBar(value));
            }
        }
        #endregion

        #region Private
        private IEnumerator AnimateHpBar(float targetValue)
        {
            var timeCurrent = 0f;
            // Real time is used, so the animation runs at the same speed whatever Time.timeScale
            // is.
            var timeAtStart = Time.realtimeSinceStartup;
            var startValue = displayValue;

            while (timeCurrent < duration)
            {
                timeCurrent = Time.realtimeSinceStartup - timeAtStart;
                // Lerp clamps its factor, so overshooting duration on the last frame still lands
                // on targetValue; a duration of zero or less skips the loop.
                var value = Mathf.Lerp(startValue, targetValue, timeCurrent / duration);
                SetHPProgressBar(value);
                yield return null;
            }

            SetHPProgressBar(targetValue);
            animationRoutine = null;

            if (inactiveOnZero && targetValue <= 0)
            {
               gameObject.SetActive(false);
            }
        }

        private void SetHPProgressBar(float hp)
        {
            displayValue = hp;

            // For MaxHp 200 and hp 50 this gives 0.25 before clamping to minProgress and
            // maxProgress.
            float normalizeValue = hp / MaxHp;
            normalizeValue = Mathf.Clamp(normalizeValue, minProgress, maxProgress);
            SetProgressBar(normalizeValue);
            SetTipFX(normalizeValue);
        }

        void SetGhostBar(float hp)
        {
            displayValue = hp;

            float normalizeValue = hp / MaxHp;
            normalizeValue = Mathf.Clamp(normalizeValue, minProgress, maxProgress);
            SetGhostProgressBar(normalizeValue, isInOverTime);
        }

        public void SetTipFXActive(bool status)
        {
            TipFX.gameObject.SetActive(status && !isInOverTime);
            OvertimeTipFX.gameObject.SetActive(status && isInOverTime);
        }

        public void SetTipFX(float normalizedValue)
        {
            if (TipFX == null || OvertimeTipFX == null || barImage == null) return;

            var rect = barImage.rectTransform;
            var barRectWorldLengthX = rect.rect.width * (rect.lossyScale.x);
            // With pivot 0.5, a bar 400 world units wide and normalizedValue 0.25 the tip lands
            // 100 units from the bar's position, on the side given by dir; TipVerticalOffset is
            // added unscaled.
            var barEndWorldPos = new Vector3(
                (normalizedValue - rect.pivot.x) * barRectWorldLengthX * (int)dir,
                TipVerticalOffset,
                0);
            barEndWorldPos = rect.position + barEndWorldPos;

            TipFX.position = barEndWorldPos;
            OvertimeTipFX.position = barEndWorldPos;

            var alpha = normalizedValue * 10;
            // Fades the tips in over the first tenth and out over the last: 0.05 gives 0.5, 0.5
            // gives 1 and 0.95 gives 0.5.
            alpha = Mathf.Max(Mathf.Min(Mathf.Min(alpha, 1), -alpha + 10));
            TipFX.GetComponent<CanvasGroup>().alpha = alpha;
            OvertimeTipFX.GetComponent<CanvasGroup>().alpha = alpha;
        }

        #region VFX
        public void ShowBarVFX(StatusEffectType effectType)
        {
            SetEffect(effectType, isAddBuff: true);
        }

        public void HideBarVFX(StatusEffectType effectType)
        {
            SetEffect(effectType, isAddBuff: false);
        }

        public void OverTimeVFX(bool isOverTime)
        {
            isInOverTime = isOverTime;

            curFXBlend = isOverTime ? 1 : 0;
            OvertimeTipFX.gameObject.SetActive(isOverTime);
            TipFX.gameObject.SetActive(!isOverTime);
        }

        void SetEffect(StatusEffectType effectType, bool isAddBuff)
        {
            if (effectType == StatusEffectType.Curse)
            {
                // Overtime owns the blend, so curse changes are ignored while it is on.
                if (isInOverTime) return;

                if (isAddBuff)
                {
                    curFXBlend = 1;
                }
                else
                {
                    curFXBlend = 0;
                }
            }
        }

        private void Update()
        {
            // Covers deltaTime × 3 of the remaining distance each frame, so the blend eases toward
            // curFXBlend instead of jumping.
            barImage.material.SetFloat(fxBlend, Mathf.Lerp(barImage.material.GetFloat(fxBlend), curFXBlend, Time.deltaTime * 3));
        }
        #endregion        
        #endregion       
    }
}
