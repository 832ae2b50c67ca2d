/*
 * Shows how many clan members are online as the count followed by a localized title; for example,
 * 3 online gives "3 " plus the title text.
 */
namespace TaltaTix.Hope.UI.Clans
{
    using UnityEngine;
    using UnityEngine.UI;
    using TaltaTix.Utilities.Inspector;
    using static TaltaTix.Localization.LocalizationManager;

    public class OnlineStatusPanel : MonoBehaviour
    {
        [SerializeField, NotNull]
        private Text onlineText;

        public void UpdateOnlineStatus(int onlineCount, int totalCount)
        {
            this.onlineText.text = $"{onlineCount} {"clans/common/online-status-title".Get()}";
        }
    }
}
