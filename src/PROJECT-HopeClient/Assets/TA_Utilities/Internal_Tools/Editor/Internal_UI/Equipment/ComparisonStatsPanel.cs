/*
 * Extends StatsPanel with a second calculator for a comparison equipment set. The base rows show
 * the panel's own equipment totals, and the comparison values come from the other set. Init must
 * run first so both calculators use the player level. The shop-preview variant adds a preview
 * item's stats to the comparison totals and puts a formatted up-to string on the ATK row for
 * weapons or the DEF row for other slots.
 */
using System.Collections.Generic;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.Equipment
{
    public class ComparisonStatsPanel : StatsPanel
    {
        /// <summary>
        /// Kept separate from the base calculator so that loading the comparison set leaves the
        /// base values unchanged.
        /// </summary>
        private readonly PlayerStatsCalculator comparingCalculator = new PlayerStatsCalculator();

        public override void Init(int playerLevel)
        {
            base.Init(playerLevel);
            comparingCalculator.SetPlayerLevel(playerLevel);
        }

        public void SetComparingEquipments(IEnumerable<PlayerEquipment> equipments)
        {
            comparingCalculator.SetEquipments(equipments, true);

            // Redraws the base rows from whatever set was last passed to SetEquipments, then the
            // comparison rows.
            UpdateStats();
            UpdateComparingStats();
        }

        public void SetShopPreviewComparingEquipments(IEnumerable<PlayerEquipment> equipments,
            PlayerStats previewEquipmentStat, EquipmentSlotType slotType)
        {
            comparingCalculator.SetEquipments(equipments, true);

            UpdateStats();
            // Each stat is converted with AsInt before the preview stats are added. Example:
            // comparison MaxHP 100 plus preview MaxHP 20 gives 120.
            var comparingHp = comparingCalculator.TotalStats.MaxHP.AsInt() + previewEquipmentStat.MaxHP.AsInt();
            var comparingAtk = comparingCalculator.TotalStats.ATK.AsInt() + previewEquipmentStat.ATK.AsInt();
            var comparingDef = comparingCalculator.TotalStats.DEF.AsInt() + previewEquipmentStat.DEF.AsInt();

            hpStat.SetComparisonStatValue(comparingHp);
            atkStat.SetComparisonStatValue(comparingAtk);
            defStat.SetComparisonStatValue(comparingDef);

            // The localized format receives one argument, the summed stat. For an ATK total of 45
            // it is formatted with 45.
            var textUpComparison = "inventory/common/up-to-value".Get();

            // Weapon slots get the string on ATK; every other slot type gets it on DEF. HP never
            // gets it.
            if (slotType == EquipmentSlotType.Weapon)
            {
                atkStat.SetComparisonStatByString(string.Format(textUpComparison, comparingAtk));
            }
            else
            {
                defStat.SetComparisonStatByString(string.Format(textUpComparison, comparingDef));
            }
        }

        private void UpdateComparingStats()
        {
            hpStat.SetComparisonStatValue(comparingCalculator.TotalStats.MaxHP.AsInt());
            atkStat.SetComparisonStatValue(comparingCalculator.TotalStats.ATK.AsInt());
            defStat.SetComparisonStatValue(comparingCalculator.TotalStats.DEF.AsInt());
        }
    }
}
