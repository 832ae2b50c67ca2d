/*
 * One row of the on-screen log list, taken from a pool. SetInfo fills its text, colour and icon, a
 * click passes its message out through LogItemClicked, and SetAllowLogLevel shows or hides it for
 * the current filters.
 */
using System;
using TaltaTix.Pooling;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TaltaTix.Log.UI
{
    internal class ValriVexUIItem : PoolObject,
                            IPointerClickHandler
    {
        public event Action<string> LogItemClicked;

        [SerializeField]
        private Text messageText;
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private Image iconImage;

        private string message;
        private LogLevel logLevel;

        public void SetInfo(string message, Color backgroundColor, LogLevel logLevel, Sprite logLevelIcon)
        {
            // Messages longer than the settings limit are cut: with a limit of 100, a
            // 250-character message keeps its first 100 characters, and clicks hand out that
            // shortened text.
            if (message.Length > ValriVexUISettingsModel.GetMaxLogCharacter())
            {
                this.message = message.Substring(0, ValriVexUISettingsModel.GetMaxLogCharacter());
                messageText.text = this.message;
            }
            else
            {
                this.message = message;
                messageText.text = message;
            }
            GetComponent<Image>().color = backgroundColor;
            iconImage.sprite = logLevelIcon;
            this.logLevel = logLevel;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            LogItemClicked(message);
        }

        public void SetAllowLogLevel(bool isAllowInfo, bool isAllowWarning, bool isAllowError)
        {
            switch (logLevel)
            {
                // Verbose rows follow the info filter; levels outside these four cases keep their
                // current active state.
                case LogLevel.Verbose:
                case LogLevel.Info:
                    gameObject.SetActive(isAllowInfo);
                    break;
                case LogLevel.Warning:
                    gameObject.SetActive(isAllowWarning);
                    break;
                case LogLevel.Error:
                    gameObject.SetActive(isAllowError);
                    break;
                default:
                    break;
            }
        }
    }
}
