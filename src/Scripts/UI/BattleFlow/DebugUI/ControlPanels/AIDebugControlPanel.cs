/*
 * Player debug panel type that holds an Inspector-assigned array of AI control buttons.
 */
using TaltaTix.Hope.Battle;
using UnityEngine;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class AIDebugControlPanel : BasePlayerDebugPanel
    {
        [SerializeField] private AIDebugControlButton[] buttons;
    }
}
