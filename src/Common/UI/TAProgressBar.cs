using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.UI
{
    /// <summary>
    /// Slider used as a progress bar whose value can be animated from one value to another.
    /// </summary>
    public class TAProgressBar : Slider
    {
        public Action AnimationSetValueFinished;

        private Coroutine animation;

        public void Init(float value, float min, float max)
        {
            StopAnimation();
            minValue = min;
            maxValue = max;
            this.value = value;
        }

        public void SetValueWithAnimation(float from, float to, float time, float delay = 0f)
        {
            StopAnimation();
            if (isActiveAndEnabled)
            {
                animation = StartCoroutine(AnimateValue(from, to, time, delay));
            }
            else
            {
                value = to;
                // As an animation does, this ends after the call has returned.
                Invoke(nameof(RaiseAnimationSetValueFinished), 0f);
            }
        }

        private IEnumerator AnimateValue(float from, float to, float time, float delay)
        {
            value = from;
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            // The animation ends after the call that started it has returned, even with no time: its callers listen for the end
            // after the call.
            yield return null;
            for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
            {
                value = Mathf.Lerp(from, to, elapsed / time);
                yield return null;
            }
            value = to;
            animation = null;
            AnimationSetValueFinished?.Invoke();
        }

        private void RaiseAnimationSetValueFinished()
        {
            AnimationSetValueFinished?.Invoke();
        }

        private void StopAnimation()
        {
            if (animation != null)
            {
                StopCoroutine(animation);
                animation = null;
            }
            CancelInvoke(nameof(RaiseAnimationSetValueFinished));
        }
    }
}
