/*
 * Shows one equipment stat as a label and value and, when change display is enabled, compares a
 * second value against it. It tints the texts and shows an icon from the inspector config that
 * matches whether the new value is less, equal or greater. Awake builds the result-to-config
 * lookup and sets the default label. SetStatValue must be called before SetComparisonStatValue,
 * because the comparison reads the value stored by the former.
 */
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class EquipmentStatHolder : MonoBehaviour
    {
        private const string equalDefaultString = "-";

        [System.Serializable]
        public struct CompareResultUIConfig
        {
            public StatCompareResult Result;

            public Sprite IconSprite;

            public Color Color;
        }

        /// <summary>
        /// Values are the signs -1, 0 and 1, so the result of an integer comparison can be cast
        /// straight into this enum.
        /// </summary>
        public enum StatCompareResult
        {
            Less = -1,
            Equal = 0,
            Greater = 1
        }

        /// <summary>
        /// Each Result may appear at most once, since Awake adds them to a dictionary, which throws
        /// on a duplicate key. A result with no entry makes SetComparisonStatValue throw when that
        /// result occurs.
        /// </summary>
        [SerializeField]
        public CompareResultUIConfig[] compareUIConfigs;

        [SerializeField]
        [NotNull]
        private Text statLabel;

        [SerializeField]
        private Text statValueText;

        [SerializeField]
        private Text comparisonStatValueText;

        [SerializeField]
        private EquipmentStatType statType;

        [SerializeField]
        [NotNull]
        private Image compareIcon;

        [SerializeField]
        [Tooltip("True if you want to display change")]
        private bool isEnableChange;

        private int currentValue;

        public EquipmentStatType StatType
        {
            get
            {
                return statType;
            }
        }

        private System.Collections.Generic.Dictionary<StatCompareResult, CompareResultUIConfig> configsDict = new System.Collections.Generic.Dictionary<StatCompareResult, CompareResultUIConfig>();

        void Awake()
        {
            statLabel.text = GetLabelString();
            foreach (CompareResultUIConfig config in compareUIConfigs)
            {
                configsDict.Add(config.Result, config);
            }
        }

        private string GetLabelString()
        {
            return statType.ToString().ToUpper();
        }

        /// <summary>
        /// Replaces the enum-based label set in Awake with free text, so it must run after Awake to
        /// stick.
        /// </summary>
        public void SetStatType(string type)
        {
            statLabel.text = type;
        }

        public void SetStatValue(int value)
        {
            currentValue = value;
            if (statValueText != null)
            {
                statValueText.text = value.ToString();
            }
        }

        public void SetComparisonStatValue(int comparisonValue)
        {
            if (!isEnableChange)
            {
                return;
            }

            // Compares the new value against the stored one. For example, current 10 and
            // comparison 15 give Greater: the difference text shows 5 and the main value text is
            // replaced by 15, both in the Greater color.
            StatCompareResult compareResult = (StatCompareResult)comparisonValue.CompareTo(currentValue);

            CompareResultUIConfig uiConfig = configsDict[compareResult];

            if (comparisonStatValueText != null)
            {
                if (compareResult != StatCompareResult.Equal)
                {
                    int value = Mathf.Abs(currentValue - comparisonValue);
                    comparisonStatValueText.text = value.ToString();
                }
                else
                {
                    comparisonStatValueText.text = equalDefaultString;
                }

                comparisonStatValueText.color = uiConfig.Color;
            }

            if (statValueText != null)
            {
                statValueText.text = comparisonValue.ToString();
                statValueText.color = uiConfig.Color;
            }

            Sprite sprite = uiConfig.IconSprite;
            // The icon is hidden when the matched config has no sprite.
            compareIcon.gameObject.SetActive(sprite != null);
            compareIcon.sprite = sprite;
        }

        public void SetComparisonStatByString(string message)
        {
            comparisonStatValueText.text = message;
        }
    }
}
