/*
 * Animates a rank change one rank at a time. SetRanks fixes the start rank, the target and the
 * direction. OnActive waits delayBeforeAnimation and calls ProcessToNextRank, which shows the
 * current rank's name and, until the target is reached, sets an animator bool such as "2to3" and
 * advances rankCurrent. AnimationFinished clears that bool and takes the next step. Once
 * rankCurrent equals the target, Completed is raised after delayAfterAnimation.
 */
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class RankProgressDialogPanelChange : RankProgressDialogPanel
    {
        private enum Type
        {
            Increase,
            Decrease,
        }
        
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private float delayBeforeAnimation = 1f;
        [SerializeField]
        private float delayAfterAnimation = 2f;
        
        private Type type;
        private int rankCurrent, rankTarget;
        private bool animationInProgress;

        private string animationTrigger;

        /// <summary>
        /// The neighbouring rank in the direction of travel; it must be read before rankCurrent is
        /// advanced.
        /// </summary>
        private int rankNext
        {
            get
            {
                return rankCurrent + ((type == Type.Increase) ? 1 : -1);
            }
        }
        
        public void SetRanks(int rankA, int rankB)
        {
            rankCurrent = rankA;
            rankTarget = rankB;
            // Equal ranks count as an increase, which then takes no step.
            type = (rankA > rankB) ? Type.Decrease : Type.Increase;
        }

        /// <summary>
        /// Public entry point that resumes stepping; after the first step, nothing else in this
        /// class calls ProcessToNextRank.
        /// </summary>
        public void AnimationFinished()
        {
            animationInProgress = false;
            animator.SetBool(animationTrigger, false);
            ProcessToNextRank();
        }
        
        /// <summary>
        /// Replaces the base two-second completion timer with the animated sequence.
        /// </summary>
        public override void OnActive()
        {
            InvokeWithDelay(delayBeforeAnimation, ProcessToNextRank);
        }
        
        private void ProcessToNextRank()
        {
            SetRankName(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPVPRankByValue(rankCurrent).RankName);

            bool isDecrease = type == Type.Decrease && rankCurrent > rankTarget;
            bool isIncrease = type == Type.Increase && rankCurrent < rankTarget;
            if (isDecrease || isIncrease)
            {
                animationInProgress = true;
                // Trace for ranks 2 to 4: this call sets "2to3" and moves rankCurrent to 3. The
                // next AnimationFinished sets "3to4" and moves it to 4, and the call after that
                // finds the target reached.
                animationTrigger = $"{rankCurrent}to{rankNext}";
                animator.SetBool(animationTrigger, true);
                rankCurrent = (type == Type.Increase) ? rankCurrent + 1 : rankCurrent - 1;
                return;
            }
         
            InvokeWithDelay(delayAfterAnimation, Complete);
        }
    }
}
