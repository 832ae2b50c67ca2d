/*
 * Empty abstract base component that the debug attacked and parried buttons derive from.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public abstract class BaseDebugAnimationButton : MonoBehaviour
    {
        
    }
}
