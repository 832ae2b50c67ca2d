/*
 * A toggle that carries a clan badge color code. SetData stores the code through the base class
 * and tints the color image by parsing the code as an HTML hex color. The frame image is shown
 * only while the toggle is on.
 */
using TaltaTix.UI;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans
{
    public class ClanBadgeColorItem : BaseTAToggleWithEvent<string>
    {
        [SerializeField]
        [NotNull]
        private Image colorImage;

        [SerializeField]
        [NotNull]
        private Image frame;

        public override void SetData(string data)
        {
            base.SetData(data);
            SetColor(data);
        }

        protected override void Awake()
        {
            base.Awake();
            // Registered after base.Awake, so the frame follows every change of the toggle's on
            // state.
            onValueChanged.AddListener(HandleOnVaulueChanged);
        }

        private void SetColor(string colorCode)
        {
            Debug.Assert(!string.IsNullOrEmpty(colorCode), "ColorCode cannot be null or empty");

            Color color = Color.white;
            // A '#' is prefixed because the codes are stored without one, and TryParseHtmlString
            // needs it to read them as hex.
            ColorUtility.TryParseHtmlString($"#{colorCode}", out color);
            colorImage.color = color;
        }

        private void HandleOnVaulueChanged(bool isOn)
        {
            frame.gameObject.SetActive(isOn);
        }
    }
}
