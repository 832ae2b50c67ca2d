/*
 * Base panel for a rank result that shows a rank's icon, background and split name. When
 * activated, it raises Completed after a fixed two-second delay. Subclasses reuse SetRankName,
 * Complete and InvokeWithDelay to drive their own timing.
 */
using System;
using System.Collections;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class RankProgressDialogPanel : MonoBehaviour
    {
        private const float defaultDelayBeforeComplete = 2f;
        
        public event Action Completed;
        
        [SerializeField]
        private Image rankBackground;
        [SerializeField]
        protected Image rankIcon;
        [SerializeField]
        private Text rankName;

        [SerializeField]
        private Text rankNameIndex;
        
        public void SetData(PVPRank rank)
        {
            rankIcon.sprite = rank.GetRankSprite();
            SetRankName(rank.RankName);
        }

        public void SetBackground(Sprite sprite)
        {
            rankBackground.sprite = sprite;
        }
        
        /// <summary>
        /// Subclasses can override this to change when Completed fires.
        /// </summary>
        public virtual void OnActive()
        {
            InvokeWithDelay(defaultDelayBeforeComplete, Complete);
        }
        
        /// <summary>
        /// Splits at the last space, so "Gold 3" gives "GOLD" and "3". The value must contain a
        /// space: LastIndexOf otherwise returns -1, and Substring then throws.
        /// </summary>
        protected void SetRankName(string value)
        {
            int lastSpaceIndex = value.LastIndexOf(' ');
            string name = value.Substring(0, lastSpaceIndex);
            string nameIndex = value.Substring(lastSpaceIndex + 1);
            rankName.text = name.ToUpper();
            rankNameIndex.text = nameIndex;
        }

        protected void Complete()
        {
            Completed?.Invoke();
        }

        /// <summary>
        /// The delay runs as a coroutine on this panel, so it is dropped if the panel object is
        /// deactivated before the time passes.
        /// </summary>
        protected void InvokeWithDelay(float time, Action callback)
        {
            StartCoroutine(InvokeWithDelayProcess(time, callback));
        }

        private IEnumerator InvokeWithDelayProcess(float time, Action callback)
        {
            yield return new WaitForSeconds(time);
            callback?.Invoke();
        }
    }
}
