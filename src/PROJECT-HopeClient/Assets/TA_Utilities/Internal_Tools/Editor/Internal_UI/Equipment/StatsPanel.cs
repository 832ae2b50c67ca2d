/*
 * Shows HP, ATK and DEF totals for one equipment set. Init sets the player level on a private
 * calculator, and SetEquipments loads the set and redraws the three rows.
 */
using System.Collections.Generic;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.UI.Equipment
{
    public class StatsPanel : MonoBehaviour
    {
        [SerializeField] protected EquipmentStatHolder hpStat = default;
        [SerializeField] protected EquipmentStatHolder atkStat = default;
        [SerializeField] protected EquipmentStatHolder defStat = default;

        /// <summary>
        /// Private, so subclasses refresh these rows only through UpdateStats.
        /// </summary>
        private readonly PlayerStatsCalculator calculator = new PlayerStatsCalculator();

        public virtual void Init(int playerLevel)
        {
            calculator.SetPlayerLevel(playerLevel);
        }

        public void SetEquipments(IEnumerable<PlayerEquipment> equipments)
        {
            calculator.SetEquipments(equipments, true);

            UpdateStats();
        }

        /// <summary>
        /// Protected so that a subclass can redraw the base rows before drawing its own comparison
        /// values.
        /// </summary>
        protected void UpdateStats()
        {
            hpStat.SetStatValue(calculator.TotalStats.MaxHP.AsInt());
            atkStat.SetStatValue(calculator.TotalStats.ATK.AsInt());
            defStat.SetStatValue(calculator.TotalStats.DEF.AsInt());
        }
    }
}
