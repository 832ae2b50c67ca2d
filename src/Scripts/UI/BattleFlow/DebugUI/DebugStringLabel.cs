/*
 * Holds a Text label and a flag named currentValueAsFormat, both set in the Inspector.
 */
using TrueSync;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class DebugStringLabel : MonoBehaviour
    {
        [SerializeField] private Text label;

        [SerializeField] private bool currentValueAsFormat;
    }
}
