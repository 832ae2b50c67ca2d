/*
 * Player debug panel holding an Inspector-assigned array of string labels for messages.
 */
using TaltaTix.Hope.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class PlayerDebugDamagePanel : BasePlayerDebugPanel
    {
        [SerializeField] private DebugStringLabel[] messageLabels;
    }
}
