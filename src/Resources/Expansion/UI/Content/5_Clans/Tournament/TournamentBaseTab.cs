/*
 * Tab header built on a toggle. Turning it on shows the highlight image and applies the active
 * text colour and size; turning it off hides the image and applies the inactive ones. The listener
 * is registered after base.Awake.
 */
using TaltaTix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentBaseTab : TAToggle
    {
        [SerializeField] private Image tabHeadActiveImage = null;
        [SerializeField] private Text tabName = null;
        [SerializeField] private Color activeTextColor;
        [SerializeField] private Color inactiveTextColor;
        [SerializeField] private int activeTextSize;
        [SerializeField] private int inactiveTextSize;

        protected override void Awake()
        {
            base.Awake();
            // Styling changes only when onValueChanged fires, so the look before the first change
            // comes from the prefab.
            onValueChanged.AddListener(OnValueChanged);
        }

        /// <summary>
        /// Virtual so subclasses can add behaviour; an override that skips base loses the
        /// restyling.
        /// </summary>
        protected virtual void OnValueChanged(bool isOn)
        {
            if (isOn)
            {
                tabHeadActiveImage.enabled = true;
                tabName.color = activeTextColor;
                tabName.fontSize = activeTextSize;
            }
            else
            {
                tabHeadActiveImage.enabled = false;
                tabName.color = inactiveTextColor;
                tabName.fontSize = inactiveTextSize;
            }
        }
    }
}
