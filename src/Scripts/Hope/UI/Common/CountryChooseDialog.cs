/*
 * Implements a country picker dialog. Init builds one button per entry: an optional "any country"
 * entry first, then any country matching the device's geo-detected code, then the remaining
 * countries in game-data order. Exactly one item is marked selected at a time. Search hides items
 * whose name does not contain the typed text, and OK passes the selected country to
 * CountrySelected and closes.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Dialog;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Location;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class CountryChooseDialog : BaseDialog
    {
        /// <summary>
        /// Public delegate field, invoked once with the chosen country when OK is pressed.
        /// </summary>
        public Action<GameDataCountry> CountrySelected;
        public override DialogLayer GetDialogLayer { get { return DialogLayer.Normal; } }

        [SerializeField]
        private CountryChooseDialogItem itemPrefab;

        [SerializeField]
        private RectTransform itemsContainer;

        [SerializeField]
        private InputField searchField;

        [SerializeField]
        private HopeButton searchButton;

        [SerializeField]
        private HopeButton okButton;

        [SerializeField]
        private BackButton backButton;

        private CountryChooseDialogItem selectedItem;
        private List<CountryChooseDialogItem> items = new List<CountryChooseDialogItem>();

        /// <summary>
        /// Preselects the first item, then the first item whose code matches gameDataCountry, which
        /// must not be null. At least one item must exist for items[0]. For example, passing code
        /// "ANY" with allowAnyCountry selects the any-country entry.
        /// </summary>
        public void Init(GameDataCountry gameDataCountry, bool allowAnyCountry = false)
        {
            var allCountries = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.Countries;
            // Stays empty when no geo data is available, in which case only the second loop fills
            // the list.
            var geoCountryCode = string.Empty;
            backButton.SetTargetSound(SoundIDs.CancelButton);
            okButton.SetTargetSound(SoundIDs.Confirm);
            
            if (allowAnyCountry)
            {
                this.CreateItem(new GameDataCountry(LocalizationKeyExtension.Get("common/misc/any-country", null, true), "ANY"));
            }

            if (Singleton<TALocationService>.Instance.IsGeoDataAvailable)
            {
                geoCountryCode = Singleton<TALocationService>.Instance.GeoData.CountryCode;
                // Every entry with the geo code is added here, ahead of the rest, and is then
                // skipped by the second loop.
                for (int i = 0; i < allCountries.Length; i += 1)
                {
                    if (allCountries[i].CountryCode == geoCountryCode)
                    {
                        this.CreateItem(allCountries[i]);
                    }
                }
            }

            for (int i = 0; i < allCountries.Length; i += 1)
            {
                if (allCountries[i].CountryCode != geoCountryCode)
                {
                    this.CreateItem(allCountries[i]);
                }
            }

            this.SetSelected(items[0]);
            for (int i = 0; i < items.Count; i += 1)
            {
                if (items[i].Data.CountryCode == gameDataCountry.CountryCode)
                {
                    this.SetSelected(items[i]);
                    break;
                }
            }

            searchButton.ButtonClicked += OnSearchButtonClick;
            okButton.ButtonClicked += OnOkButtonClick;
        }

        private void CreateItem(GameDataCountry data)
        {
            // Parenting with worldPositionStays false keeps the prefab's local layout values
            // inside the container.
            var newItem = UnityEngine.Object.Instantiate<CountryChooseDialogItem>(this.itemPrefab);
            newItem.gameObject.transform.SetParent(itemsContainer, false);
            newItem.SetData(data);
            this.items.Add(newItem);
            this.SetupItem(newItem);
        }

        /// <summary>
        /// The lambda captures this item, so each button selects itself.
        /// </summary>
        private void SetupItem(CountryChooseDialogItem item)
        {
            item.ButtonClicked += () =>
            {
                this.SetSelected(item);
            };
        }

        /// <summary>
        /// Updates every item so that only the given one shows the selected look.
        /// </summary>
        private void SetSelected(CountryChooseDialogItem item)
        {
            for (int i = 0; i < this.items.Count; i += 1)
            {
                items[i].SetSelected(items[i] == item);
            }
            this.selectedItem = item;
        }

        /// <summary>
        /// Case-insensitive substring match on the country name, with no trimming. Hiding the
        /// selected item does not change the selection.
        /// </summary>
        private void OnSearchButtonClick()
        {
            string searchKeyword = searchField.text.ToLower();
            if (string.IsNullOrEmpty(searchKeyword))
            {
                for (int i = 0; i < items.Count; i += 1)
                {
                    items[i].gameObject.SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < items.Count; i += 1)
                {
                    items[i].gameObject.SetActive(items[i].Data.Country.ToLower().Contains(searchKeyword));
                }
            }
        }

        /// <summary>
        /// selectedItem is always set by Init, so OK returns either the preselected or the last
        /// clicked country.
        /// </summary>
        private void OnOkButtonClick()
        {
            this.CountrySelected?.Invoke(selectedItem.Data);
            this.Close();
        }
    }
}
