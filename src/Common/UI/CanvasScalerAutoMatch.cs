/*
 * Sets the sibling CanvasScaler's width-or-height match once at Awake from the current screen
 * aspect, and only in ScaleWithScreenSize mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.UI
{
    public class CanvasScalerAutoMatch : MonoBehaviour
    {
        void Awake()
        {
            UpdateCanvas(Screen.width, Screen.height);
        }

        void UpdateCanvas(int width, int height)
        {
            CanvasScaler scaler = GetComponent<CanvasScaler>();
            float referenceRatio = scaler.referenceResolution.x / scaler.referenceResolution.y;

            if (scaler.uiScaleMode == CanvasScaler.ScaleMode.ScaleWithScreenSize)
            {
                float screenRatio = (float)width / (float)height;
                // A screen narrower than the reference matches width (0), and an equal or wider
                // one matches height (1); for example, 1080x1920 (0.5625) against a 1920x1080
                // reference (1.78) gives 0.
                float matchWidthOrHeight = screenRatio < referenceRatio ? 0.0f : 1.0f;

                scaler.matchWidthOrHeight = matchWidthOrHeight;
            }
        }
    }
}
