/*
 * Debug animation button that pairs a serializable card attack type with a choice of defense
 * reaction, both set in the Inspector.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class DebugAttackedButton : BaseDebugAnimationButton
    {
        /// <summary>
        /// Parry is pinned to 0, so GetHit is 1.
        /// </summary>
        public enum DebugDefenseType
        {
            Parry = 0,
            GetHit,
        }

        [SerializeField] private SerializableCardAttackType attackType;
        [SerializeField] private DebugDefenseType defense;
    }
}
