/*
 * Cycles a GraphicSettings enum value with the switch controls, wrapping at both ends and showing
 * the enum name as the label. Nothing is applied until ConfirmSelectedQuality is called. The
 * setting read from the quality manager in Awake is kept as the baseline for QualityChanged. The
 * confirmation applies the selection only on a positive answer, then raises
 * SelectedQualityConfirmed with that answer.
 */
using System;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.SettingsManagement;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Settings
{
    public class SwitchQuality : SwitchBase
    {
        private GraphicSettings[] values;
        private GraphicSettings valueSelected;
        private GraphicSettings previousSetting;
        public event Action<bool> SelectedQualityConfirmed;


        /// <summary>
        /// Compares against the value captured in Awake.
        /// </summary>
        public bool QualityChanged => previousSetting != valueSelected;

        public void ConfirmSelectedQuality()
        {
            HopeDialogHelper.ShowConfirmation("settings/dialog/quality/title".Get(), "settings/dialog/quality/text".Get(), (result) =>
            {
                if(result)
                {
                    QualitySettingsManager.Instance.ApplySettings(valueSelected);
                }

                // Raised for both answers; on a yes it comes after the settings are applied.
                SelectedQualityConfirmed?.Invoke(result);
            });
        }
        
        protected override void Awake()
        {
            base.Awake();

            // The last entry of this array is the upper bound SetValue wraps against.
            values = (GraphicSettings[])Enum.GetValues(typeof(GraphicSettings));
            previousSetting = QualitySettingsManager.Instance.Settings;
            SetValue(QualitySettingsManager.Instance.Settings);
        }

        protected override void SwitchLeft()
        {
            base.SwitchLeft();
            // Enum arithmetic can produce a value outside the defined members, and SetValue wraps
            // it back into range.
            SetValue(valueSelected-1);
        }
        
        protected override void SwitchRight()
        {
            base.SwitchRight();
            SetValue(valueSelected+1);
        }
        
        /// <summary>
        /// Values below zero wrap to the last entry, and values above the last entry wrap to the
        /// first. For example, with members valued 0 to 2, stepping right from 2 gives 3, which
        /// becomes values[0].
        /// </summary>
        private void SetValue(GraphicSettings input)
        {
            GraphicSettings value = input;
            if (value < 0)
            {
                value = values[values.Length - 1];
            }

            if (value > values[values.Length - 1])
            {
                value = values[0];
            }

            valueSelected = value;
            
            UpdateLabel(valueSelected.ToString());
        }
    }
}
