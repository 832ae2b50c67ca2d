/*
 * Empty base component that lets containers hold every kind of player debug panel in one array.
 */
using TaltaTix.Hope.Battle;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class BasePlayerDebugPanel : MonoBehaviour
    {
        
    }
}
