/*
 * Player debug panel with a colored status panel and label for AI activity, plus a plain Text for
 * instant kill.
 */
using TaltaTix.Hope.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class PlayerDebugAIPanel : BasePlayerDebugPanel
    {
        [SerializeField] private DebugColoredPanel aiActiveStatus;
        [SerializeField] private DebugStringLabel aiActiveStatusLabel;
        [SerializeField] private Text aiInstantKillLabel;
    }
}
