/*
 * Player debug panel type with no fields or members of its own.
 */
using TaltaTix.Hope.Battle;
using TrueSync;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class PlayerDebugAnimPanel : BasePlayerDebugPanel
    {
       
    }
}
