/*
 * Pooled base row for tournament rounds. It shows a round number and either a content area or a
 * message. SetMessage switches to message mode, and both methods are virtual so subclasses can
 * extend them.
 */
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Pooling;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class BaseRoundRow : PoolObject
    {
        [SerializeField] protected Text roundNumber = null;
        [SerializeField] protected Text messageText = null;
        [SerializeField] protected Transform messageRoot = null;
        [SerializeField] protected Transform contentRoot = null;

        public virtual void SetRound(int round)
        {
            // "N0" adds group separators in the current culture, e.g. 1234 becomes "1,234" under
            // en-US.
            roundNumber.text = round.ToString("N0");
        }

        public virtual void SetMessage(string message)
        {
            // Nothing in this class turns contentRoot back on; a row left in message mode stays
            // that way until other code changes it.
            messageRoot.gameObject.SetActive(true);
            contentRoot.gameObject.SetActive(false);
            messageText.text = message;
        }
    }
}
