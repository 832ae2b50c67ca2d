/*
 * Lets the player step a required PvP rating up or down in fixed steps of 500, never below zero. A
 * rating of zero is shown as the localized "any" text.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans
{
    public class ClanPVPRatingSwitch : MonoBehaviour
    {
        const long pvpRatingStep = 500;
        [SerializeField] Text label;
        [SerializeField] HopeButton switchLeft;
        [SerializeField] HopeButton switchRight;
        private long pvpRating = 0;

        public long GetValue()
        {
            return pvpRating;
        }

        public void SetValue(long value)
        {
            pvpRating = value;
            UpdateLabel();
        }

        void Awake()
        {
            switchLeft.ButtonClicked += Previous;
            switchRight.ButtonClicked += Next;
            UpdateLabel();
        }

        void Next()
        {
            pvpRating += pvpRatingStep;
            UpdateLabel();
        }

        void Previous()
        {
            pvpRating -= pvpRatingStep;
            // Example: 500 minus one step is 0, shown as "any"; pressing again gives -500, which
            // is clamped back to 0. Next has no upper bound, and SetValue stores its value without
            // clamping.
            pvpRating = pvpRating > 0 ? pvpRating : 0;
            UpdateLabel();
        }

        void UpdateLabel()
        {
            if (pvpRating == 0)
            {
                label.text = LocalizationKeyExtension.Get("common/misc/any");
            }
            else
            {
                label.text = pvpRating.ToString();
            }
        }
    }
}
