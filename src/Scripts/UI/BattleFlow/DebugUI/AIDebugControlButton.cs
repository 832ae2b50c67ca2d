/*
 * Debug button that holds an Inspector-assigned colored status panel and text label, with no
 * behavior of its own.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class AIDebugControlButton : MonoBehaviour
    {
        [SerializeField] private DebugColoredPanel status;
        [SerializeField] private DebugStringLabel text;
    }
}
