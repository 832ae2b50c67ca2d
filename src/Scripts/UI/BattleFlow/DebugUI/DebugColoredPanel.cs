/*
 * Wraps a single Inspector-assigned Image that serves as a colored panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class DebugColoredPanel : MonoBehaviour
    {
        [SerializeField] private Image panel;
    }
}
