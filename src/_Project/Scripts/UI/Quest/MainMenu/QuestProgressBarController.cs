/*
 * Wraps a TAProgressBar with a numeric label that follows the bar's value while it animates. Init
 * seeds the bar, remembers the start and target values, and hooks the bar's value-change and
 * finish events, which OnDestroy unhooks. Each value change rewrites the label through
 * progressTextFormat.
 */
using System;
using TaltaTix.UI;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.QuestManagement
{
    public class QuestProgressBarController : MonoBehaviour
    {
        [SerializeField]
        private float increaseAnimationTime;
        [SerializeField]
        private Text progressText;
        [SerializeField]
        private TAProgressBar progressBar;
        [SerializeField]
        private string progressTextFormat;

        public bool IsInitialized;

        public Action ProgressBarSetValueFinished;

        private float startProgressValue;
        private float targetProgressValue;

        public void Init(float currentProgress,
            float targetProgress = 0f,
            float minSliderValue = 0f,
            float maxSliderValue = 1f)
        {
            startProgressValue = currentProgress;
            targetProgressValue = targetProgress;

            progressBar.Init(currentProgress, minSliderValue, maxSliderValue);
            // Adds whatever delegate ProgressBarSetValueFinished holds at this moment; handlers
            // attached to the field after Init are not forwarded, so assign it before calling
            // Init.
            progressBar.AnimationSetValueFinished += ProgressBarSetValueFinished;
            progressBar.onValueChanged.AddListener(HandleOnValueChanged);

            IsInitialized = true;
        }

        public void SetProgressText(int currentProgress, int targetProgress)
        {
            progressText.text = string.Format(progressTextFormat, currentProgress, targetProgress);
        }
        
        public void SetProgressBarWithAniamtion(float endValue)
        {
            // Always animates from the value given to Init, not from where the bar currently sits.
            progressBar.SetValueWithAnimation(startProgressValue, endValue, increaseAnimationTime);
        }

        private void HandleOnValueChanged(float value)
        {
            // Both values are truncated to int, so a value of 2.7 with a target of 5.0 is
            // formatted as 2 and 5.
            SetProgressText((int) value, (int)targetProgressValue);
        }

        private void Awake()
        {
            Debug.Assert(progressBar != null, "ProgressBar cannot be null");
            Debug.Assert(progressText != null, "ProgressText cannot be null");
            Debug.Assert(string.IsNullOrEmpty(progressTextFormat) == false, "ProgressTextFormat cannot be null");

            // Reset at Awake so callers can tell whether Init has run on this instance.
            IsInitialized = false;
        }

        private void OnDestroy()
        {
            if(progressBar != null)
            {
                progressBar.AnimationSetValueFinished -= ProgressBarSetValueFinished;
                progressBar.onValueChanged.RemoveListener(HandleOnValueChanged);
            }
        }
    }
}
