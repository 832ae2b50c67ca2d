/*
 * Row for the ended state of the MVP summary, where a caller can only show or hide the background
 * image and the bottom separator.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class SummaryMVPEndedRow : BaseSummaryMVPRow
    {
        [SerializeField, NotNull] private Image background;
		[SerializeField, NotNull] private GameObject bottomLine;

        public void SetShowBackground(bool isShow)
        {
            background.enabled = isShow;
        }

        public void SetShowBotomLine(bool isShow)
        {
            bottomLine.gameObject.SetActive(isShow);
        }

        /// <summary>
        /// Overridden to write nothing. A call only logs an assertion, so the ended row never shows
        /// a round number or message.
        /// </summary>
        public override void SetRound(int round)
        {
            Debug.LogAssertion("Summary mvp ended row not support set round by design");
        }

        public override void SetMessage(string message)
        {
            Debug.LogAssertion("Summary mvp ended row not support set message by design");
        }
    }
}
