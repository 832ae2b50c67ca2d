/*
 * Cycles a label through clan types using left and right buttons that wrap around at both ends.
 * Init picks the list: Open, Request and Closed, plus Any when enabled. Init must run before
 * GetValue or SetValue, since both read the values array. Awake only wires the buttons.
 */
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans
{
    public class ClanTypeSwitch : MonoBehaviour
    {
        [SerializeField] Text label;
        [SerializeField] HopeButton switchLeft;
        [SerializeField] HopeButton switchRight;
        private ClanType[] values;
        /// <summary>
        /// Index into values. It starts at 0, so right after Init the value is Open.
        /// </summary>
        private int valueSelected;
        private bool isAnyTypeEnabled;

        public void Init(bool anyTypeEnabled)
        {
            isAnyTypeEnabled = anyTypeEnabled;
            if (isAnyTypeEnabled)
            {
                // Any is only offered when Init receives true.
                values = new ClanType[] { ClanType.Open, ClanType.Request, ClanType.Closed, ClanType.Any };
            }
            else
            {
                values = new ClanType[] { ClanType.Open, ClanType.Request, ClanType.Closed };
            }
            UpdateLabel();
        }

        public ClanType GetValue()
        {
            return values[valueSelected];
        }

        /// <summary>
        /// If the value is not in the list, the index stays where it was and only the label
        /// refreshes.
        /// </summary>
        public void SetValue(ClanType value)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (value == values[i])
                {
                    valueSelected = i;
                    break;
                }
            }
            UpdateLabel();
        }
        void Awake()
        {
            switchLeft.ButtonClicked += Previous;
            switchRight.ButtonClicked += Next;
        }  

        void Next()
        {
            valueSelected++;

            // Example with three types: Next from Closed (index 2) gives 3, which wraps to 0,
            // Open.
            if (valueSelected >= values.Length)
            {
                valueSelected = 0;
            }
            UpdateLabel();
        }

        void Previous()
        {
            valueSelected--;

            // Example: Previous from Open (index 0) gives -1, which wraps to the last entry,
            // Closed.
            if (valueSelected <= -1)
            {
                valueSelected = values.Length - 1;
            }
            UpdateLabel();
        }

        /// <summary>
        /// Types outside the four cases leave the label unchanged.
        /// </summary>
        void UpdateLabel()
        {
            switch (values[valueSelected])
            {
                case ClanType.Closed:
                    label.text = LocalizationKeyExtension.Get("clans/common/type/closed");
                    break;
                case ClanType.Open:
                    label.text = LocalizationKeyExtension.Get("clans/common/type/open");
                    break;
                case ClanType.Request:
                    label.text = LocalizationKeyExtension.Get("clans/common/type/request");
                    break;
                case ClanType.Any:
                    label.text = LocalizationKeyExtension.Get("common/misc/any");
                    break;
            }
        }
    }
}
