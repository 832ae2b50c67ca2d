using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Battle.Logic;
using TaltaTix.Hope.Player;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public abstract class BaseDebugAnimationButton : MonoBehaviour
    {
        
    }
}
