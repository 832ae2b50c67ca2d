/*
 * Drives a shader-drawn progress bar by writing the normalized main and ghost progress values,
 * plus an over-time flag, into the bar image's material as float properties.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class ShaderProgressBar : MonoBehaviour
    {
        private const string progressField = "_Progress";
        private const string ghostField = "_GhostProgress";
        
        private const string overTimeTrigger = "_isInOverTime";
        
        [SerializeField] public Image barImage;
        
        public void SetProgressBar(float normalizedValue)
        {
            barImage.material.SetFloat(progressField, normalizedValue);
        }

        public void SetGhostProgressBar(float normalizedValue, bool isInOverTime = false)
        {
            barImage.material.SetFloat(ghostField, normalizedValue);
            // The shader property is a float, so the flag is written as 1 or 0.
            barImage.material.SetFloat(overTimeTrigger, isInOverTime ? 1 : 0);
        }

        private void Awake()
        {
            // Replacing the shared material with a private copy keeps this bar's SetFloat calls
            // from changing every other image that uses the same material asset, so the setters
            // rely on Awake having run first.
            barImage.material = new Material(barImage.material);
        }
    }
}
