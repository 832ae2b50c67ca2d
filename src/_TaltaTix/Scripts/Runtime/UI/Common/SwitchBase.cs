/*
 * Base for a two-arrow switch control. Awake wires the left and right buttons to the virtual
 * SwitchLeft and SwitchRight, which do nothing here, and UpdateLabel writes the displayed text.
 */
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class SwitchBase : MonoBehaviour
    {
        [SerializeField, NotNull] private Text label;

        [SerializeField, NotNull] private HopeButton buttonSwitchLeft;
        [SerializeField, NotNull] private HopeButton buttonSwitchRight;

        private object value;

        /// <summary>
        /// A derived Awake must call base.Awake, or the arrow buttons stay unwired.
        /// </summary>
        protected virtual void Awake()
        {
            buttonSwitchLeft.ButtonClicked += SwitchLeft;
            buttonSwitchRight.ButtonClicked += SwitchRight;
        }

        protected virtual void SwitchLeft()
        {

        }

        protected virtual void SwitchRight()
        {
            
        }

        protected virtual void UpdateLabel(string value)
        {
            label.text = value;
        }
    }
}
