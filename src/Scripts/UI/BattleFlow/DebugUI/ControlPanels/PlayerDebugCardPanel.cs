/*
 * Player debug panel with string labels for stamina, the next and current card, card type and
 * defense category, all set in the Inspector.
 */
using TaltaTix.Hope.Battle;
using TrueSync;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class PlayerDebugCardPanel : BasePlayerDebugPanel
    {
        [SerializeField] private DebugStringLabel stamina;
        [SerializeField] private DebugStringLabel nextCard;
        [SerializeField] private DebugStringLabel currentCard;
        [SerializeField] private DebugStringLabel cardType;
        [SerializeField] private DebugStringLabel defenseCategory;
    }
}
