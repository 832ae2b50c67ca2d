/*
 * Groups one colored init-status panel with an array that can hold any kind of player debug panel.
 */
using TaltaTix.Hope.Battle;
using UnityEngine;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class PlayerDebugContainer : MonoBehaviour
    {
        [SerializeField] private DebugColoredPanel initStatus;
        [SerializeField] private BasePlayerDebugPanel[] debugPanels;
    }
}
