/*
 * Debug animation button that pairs a parry kind with a hit direction, both set in the Inspector.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class DebugParriedButton : BaseDebugAnimationButton
    {
        /// <summary>
        /// Because Parry is pinned to 0, AggressiveParry is 1 and PushingParry is 2.
        /// </summary>
        public enum ParryType
        {
            Parry = 0,
            AggressiveParry,
            PushingParry,
        }

        [SerializeField] private ParryType parry;
        [SerializeField] private HitDirection parryDirection;
    }
}
