/*
 * Displays the target equipment's stat, the enhancement price and the power progress for the
 * selection panel. SetPower also decides whether the current stat value or the increased range is
 * visible.
 */
#pragma warning disable 1591

namespace TaltaTix.Hope.UI.Inventory
{
    using UnityEngine.UI;
    using UnityEngine;
    using TaltaTix.Hope.UI.Common;

    public class EnhanceEquipmentDialogData : MonoBehaviour
    {
        // === INSPECTOR VARIABLES ===

        [SerializeField]
        private Text statName;
        [SerializeField]
        private Text statValueNormal;
        [SerializeField]
        private Text statValueIncreased;
        [SerializeField]
        private GameObject statValueIncreasedIcon;

        [SerializeField]
        private ProgressBar powerBar;
        [SerializeField]
        private Text power;

        [SerializeField]
        private GameObject price;
        [SerializeField]
        private Text priceValue;

        // === PUBLIC METHODS ===

        public void SetPrice(long value)
        {
            priceValue.text = value.ToString();
        }

        public void SetStat(string name, long valueNormal, long valueIncreasedMin, long valueIncreasedMax)
        {
            statName.text = name;
            statValueNormal.text = valueNormal.ToString();
            // Shows the possible enhanced range; for example, min 12 and max 18 give "12-18".
            statValueIncreased.text = valueIncreasedMin.ToString() + "-" + valueIncreasedMax.ToString();
        }

        public void SetPower(long current, long required)
        {
            // Example: current 80 and required 100 fill the bar to 80 of 100, show "80 / 100" and
            // keep the normal value visible. At 100 or more, the increased range and its icon
            // replace it.
            bool _isPowerEnough = current >= required;

            powerBar.SetRangeValues(0, required);
            powerBar.SetValue(current);
            power.text = current.ToString() + " / " + required.ToString();

            statValueNormal.gameObject.SetActive(!_isPowerEnough);
            statValueIncreased.gameObject.SetActive(_isPowerEnough);
            statValueIncreasedIcon.gameObject.SetActive(_isPowerEnough);
        }
    }
}
