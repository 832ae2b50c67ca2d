/*
 * Debug dialog on the normal dialog layer with placeholders for the player and enemy panels, plus
 * a direct reference to an AI control panel.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class BattleDebugDialog : BaseDialog
    {
        /// <summary>
        /// Static, so one reference is shared across all instances; it starts as null.
        /// </summary>
        static BattleDebugDialog dialog = null;

        [SerializeField] private PrefabPlaceholder playerPanelPlaceholder;
        [SerializeField] private PrefabPlaceholder enemyPanelPlaceholder;
        [SerializeField] private AIDebugControlPanel aiControlPanel;

        private PlayerDebugContainer playerPanel;
        private PlayerDebugContainer enemyPanel;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        public static void Toggle()
        {
        }
    }
}
