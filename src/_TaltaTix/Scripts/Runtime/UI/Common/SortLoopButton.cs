/*
 * Fills a looping text button with inventory sort orders and reports which one is chosen. Awake
 * adds rarity and level entries, and adds an enhanced entry only for equipment inventories. Each
 * entry's callback stores its order in CurrentSortType and raises SortTypeChanged.
 */
using System;
using System.Collections.Generic;
using TaltaTix.UI;
using UnityEngine;

namespace TaltaTix.Hope.UI.Common
{
    public class SortLoopButton : HopeTextLoopButton
    {
        public enum InventoryType { Equipment, Card }
        public enum SortType { Rarity, Level, Enhanced }

        [SerializeField] private InventoryType inventoryType;
        /// <summary>
        /// Starts as Rarity, the first entry added, without raising SortTypeChanged.
        /// </summary>
        public SortType CurrentSortType { get; private set; } = SortType.Rarity;

        public event Action<SortType> SortTypeChanged;

        protected override void Awake()
        {
            base.Awake();

            // If card inventory, we should skip sorting by enhanced grade
            var entries = new List<StringLoopEntry>();
            
            entries.Add(new StringLoopEntry
            {
                entryData = "inventory/common/button-sort/by-rarity".Get(),
                entryCallback = OnSortedByRarity
            });
            entries.Add(new StringLoopEntry
            {
                entryData = "inventory/common/button-sort/by-level".Get(),
                entryCallback = OnSortedByLevel
            });
            
            // The order in which entries are added is the cycling order: rarity, level, then
            // enhanced for equipment.
            Add(entries);

            // inventoryType is read only here in Awake, so changing it later does not change the
            // entries.
            if (inventoryType == InventoryType.Equipment)
            {
                Add(new StringLoopEntry
                {
                    entryData = "inventory/common/button-sort/by-enhanced".Get(),
                    entryCallback = OnSortedByEnhanced
                });
            }
        }

        private void OnSortedByEnhanced()
        {
            FireSortTypeChanged(SortType.Enhanced);
        }

        private void OnSortedByLevel()
        {
            FireSortTypeChanged(SortType.Level);
        }

        private void OnSortedByRarity()
        {
            FireSortTypeChanged(SortType.Rarity);
        }

        private void FireSortTypeChanged(SortType type)
        {
            // The property is set before the event fires, so handlers that read CurrentSortType
            // see the new order.
            CurrentSortType = type;
            SortTypeChanged?.Invoke(type);
        }
    }
}
