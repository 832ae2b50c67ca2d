/*
 * Settings screen for the logger: an email field, a log length limit, a toggle per log channel, an
 * on/off switch and a level dropdown. Start fills the controls from ValriVexUISettingsModel and
 * ValriVex and wires their events, so the model's Create must run first or its getters throw.
 * OnEnable resyncs the controls on each later opening. Handlers write changes into ValriVex or the
 * model and persist them through ValriVexUISettingsModel.Save, which also saves the level chosen
 * here because Save copies the logger's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Log.UI
{
    class ValriVexUISettingsPanel : MonoBehaviour
    {
        [SerializeField]
        private InputField emailAddressInput;
        [SerializeField]
        private InputField maxLogCharacter;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Transform channelSettingsLayout;
        [SerializeField]
        private Toggle channelItemPrefab;
        [SerializeField]
        private Toggle enableToggle;
        [SerializeField]
        private Dropdown levelDropdown;

        /// <summary>
        /// Filled by Start with one toggle per individual channel; OnEnable uses it to resync.
        /// </summary>
        private Dictionary<LogChannel, Toggle> channelItems = new Dictionary<LogChannel, Toggle>();


        void Start()
        {
            UseEmailAddressFromSettings();
            UseMaxLogCharacterFromSettings();

            emailAddressInput.onEndEdit.AddListener(OnEmailAddressEndEdit);
            maxLogCharacter.onEndEdit.AddListener(OnMaxLogCharacterEndEdit);
            closeButton.onClick.AddListener(OnCloseButtonClicked);

            /** Channels */
            foreach (var c in Enum.GetValues(typeof(LogChannel)))
            {
                // None and All get no toggle; the remaining values are tested as bit flags against
                // the accepted mask.
                if ((LogChannel)c == LogChannel.None || (LogChannel)c == LogChannel.All) {
                    continue;
                }
                
                // Cast once into a local that this toggle's listener closure captures.
                var copyOfEnumValue = (LogChannel)c;

                var toggleItem = Instantiate(channelItemPrefab, channelSettingsLayout);

                channelItems.Add(copyOfEnumValue, toggleItem);
                toggleItem.GetComponentInChildren<Text>().text = Enum.GetName(typeof(LogChannel), copyOfEnumValue);
                // On when every bit of this channel is in the accepted mask; for example, mask
                // 0b0110 and channel 0b0100 give on.
                toggleItem.isOn = ((ValriVex.GetAcceptableLogChannel() & copyOfEnumValue) == copyOfEnumValue);

                toggleItem.onValueChanged.AddListener((bool isOn) => OnChannelItemChanged(isOn, copyOfEnumValue));
            }
            
            /** Enable */
            this.enableToggle.isOn = ValriVex.IsEnabled();
            this.enableToggle.onValueChanged.AddListener(this.OnEnableChanged);

            /** Level */
            this.levelDropdown.AddOptions(Enum.GetNames(typeof(LogLevel)).ToList());
            this.levelDropdown.value = this.GetSliderValueFromLogLevel(ValriVex.GetAcceptableLogLevel());
            this.levelDropdown.onValueChanged.AddListener(this.OnLevelDropdownChanged);
        }

        /// <summary>
        /// Unity calls OnEnable before Start on first activation, so channelItems is still empty
        /// then and only later openings resync the channel toggles.
        /// </summary>
        private void OnEnable()
        {
            this.enableToggle.isOn = ValriVex.IsEnabled();
            this.levelDropdown.value = this.GetSliderValueFromLogLevel(ValriVex.GetAcceptableLogLevel());
            var logChannel = ValriVex.GetAcceptableLogChannel();
            foreach(var toggle in this.channelItems)
            {
                toggle.Value.isOn = ((toggle.Key & logChannel) == toggle.Key);
            }
        }

        /// <summary>
        /// The dropdown options come from Enum.GetNames in declaration order, so these fixed
        /// indices match the labels only if LogLevel declares these four levels first in this
        /// order. Unlisted levels map to 0, and unlisted indices map to Verbose.
        /// </summary>
        private int GetSliderValueFromLogLevel(LogLevel logLevel)
        {
            switch (logLevel)
            {
                default:
                case LogLevel.Verbose:
                    return 0;
                case LogLevel.Info:
                    return 1;
                case LogLevel.Warning:
                    return 2;
                case LogLevel.Error:
                    return 3;
            }
        }

        private LogLevel GetLogLevelFromSliderValue(int val)
        {
            switch (val)
            {
                default:
                case 0:
                    return LogLevel.Verbose;
                case 1:
                    return LogLevel.Info;
                case 2:
                    return LogLevel.Warning;
                case 3:
                    return LogLevel.Error;
            }
        }

        /// <summary>
        /// Unlike the other handlers this does not call Save; the new level is written the next
        /// time any handler saves.
        /// </summary>
        private void OnLevelDropdownChanged(int index)
        {
            var logLevel = this.GetLogLevelFromSliderValue(index);
            if (ValriVex.GetAcceptableLogLevel() != logLevel)
            {
                ValriVex.SetAcceptableLogLevel(logLevel);
            }
        }

        private void OnEnableChanged(bool isOn)
        {
            // Setting a control from OnEnable fires its change event, and this comparison keeps
            // that from calling the logger or saving when nothing changed.
            if (ValriVex.IsEnabled() != isOn)
            {
                ValriVex.SetEnable(isOn);
                this.SaveSettings();
            }
        }

        private void OnChannelItemChanged(bool isOn, LogChannel e)
        {
            var curIsOn = ((ValriVex.GetAcceptableLogChannel() & e) == e);
            if (isOn != curIsOn)
            {
                if (isOn) {
                    ValriVex.AddAcceptableLogChannel(e);
                }
                else {
                    ValriVex.RemoveAcceptableLogChannel(e);
                }
                this.SaveSettings();
            }
        }

        private void OnCloseButtonClicked ()
        {
            this.Close();
        }

        private void OnEmailAddressEndEdit(string address)
        {
            // An address that fails the pattern is discarded and the field is reset to the stored
            // one; settings are saved either way.
            Regex ex = new Regex("^[_a-z0-9-]+(.[a-z0-9-]+)*@[a-z0-9-]+(.[a-z0-9-]+)*(.[a-z]{2,4})$", RegexOptions.IgnoreCase);
            if (ex.IsMatch(address))
            {
                ValriVexUISettingsModel.SetMailAddress(address);
            }
            else
            {
                this.UseEmailAddressFromSettings();
            }

            this.SaveSettings();
        }

        private void OnMaxLogCharacterEndEdit(string numStr)
        {
            // int.Parse throws on non-numeric or out-of-range text, which restores the field to
            // the stored limit. Negative numbers are accepted.
            try
            {
                ValriVexUISettingsModel.SetMaxLogCharacter(int.Parse(numStr));
            }
            catch (Exception)
            {
                this.UseMaxLogCharacterFromSettings();
            }

            this.SaveSettings();
        }

        private void UseEmailAddressFromSettings()
        {
            emailAddressInput.text = ValriVexUISettingsModel.GetMailAddress();
        }

        private void UseMaxLogCharacterFromSettings()
        {
            maxLogCharacter.text = ValriVexUISettingsModel.GetMaxLogCharacter().ToString();
        }

        private void SaveSettings()
        {
            ValriVexUISettingsModel.Save();
        }

        /// <summary>
        /// Reactivating the panel triggers OnEnable, which resyncs the controls with the logger.
        /// </summary>
        public void Open()
        {
            this.gameObject.SetActive(true);
        }

        public void Close()
        {
            this.gameObject.SetActive(false);
        }
    }
}
