/*
 * A list button that stores one GameDataCountry, shows its country name, and switches between a
 * normal look and a selected look.
 */
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class CountryChooseDialogItem : HopeButton
    {
        public GameDataCountry Data { get; private set; }

        [SerializeField]
        [NotNull]
        private GameObject backgroundNormal;

        [SerializeField]
        [NotNull]
        private GameObject backgroundSelected;

        [SerializeField]
        [NotNull]
        private Text label;

        [SerializeField]
        private Color normalTextColor;

        [SerializeField]
        private Color selectedTextColor;

        public void SetData(GameDataCountry data)
        {
            Data = data;

            label.text = data.Country;
        }

        /// <summary>
        /// Leaves exactly one of the two backgrounds active and tints the label to match.
        /// </summary>
        public void SetSelected(bool value)
        {
            label.color = value ? selectedTextColor : normalTextColor;
            backgroundNormal.SetActive(!value);
            backgroundSelected.SetActive(value);
        }
    }
}
