/*
 * Player debug panel with string labels for the current state and current animation, plus one
 * colored panel for each named character state from idle through interrupt.
 */
using TaltaTix.Hope.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.DebugUI
{
    public class PlayerDebugStatusPanel : BasePlayerDebugPanel
    {
        [SerializeField] private DebugStringLabel currentState;
        [SerializeField] private DebugStringLabel currentAnimation;
        /// <summary>
        /// Eleven colored panels follow, one for each state, and each must be assigned separately
        /// in the Inspector.
        /// </summary>
        [SerializeField] private DebugColoredPanel idle;
		[SerializeField] private DebugColoredPanel walk;
		[SerializeField] private DebugColoredPanel attack;
		[SerializeField] private DebugColoredPanel getHit;
		[SerializeField] private DebugColoredPanel stun;
		[SerializeField] private DebugColoredPanel knockdown;
		[SerializeField] private DebugColoredPanel midAir;
		[SerializeField] private DebugColoredPanel block;
		[SerializeField] private DebugColoredPanel parry;
		[SerializeField] private DebugColoredPanel dodge;
		[SerializeField] private DebugColoredPanel interrupt;
	}
}
