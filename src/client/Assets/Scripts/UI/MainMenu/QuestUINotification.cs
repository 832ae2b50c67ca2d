/*
 * Quest badge that counts quests needing attention and follows one quest that is searching. After
 * each update, it remembers the first quest that reports searching. Update polls that quest every
 * frame and refreshes the badge once it stops searching, and that refresh picks the next one.
 */
using TaltaTix.Hope.QuestManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class QuestUINotification : BaseUINotification
    {
        /// <summary>
        /// First searching quest found at the last update, or null when there is none.
        /// </summary>
        private PlayerQuest searchingQuest = null;
        
        public override int GetNotificationCount()
        {
            if (MonoSingleton<QuestManager>.Instance.Quests == null)
            {
                return 0;
            }
            
            int count = 0;
            foreach(PlayerQuest quest in MonoSingleton<QuestManager>.Instance.Quests)
            {
                // && binds tighter than ||, so a completed quest counts even if hidden. Otherwise
                // a quest counts only when unseen, not searching and not hidden.
                if (quest.IsCompleted() || (!quest.IsSeen() && !quest.IsSearching()) && !quest.IsHidden())
                {
                    count++;
                }
            }
            
            return count;
        }
        
        /// <summary>
        /// Re-selects the tracked quest after every refresh, including refreshes from
        /// UINotificationController.
        /// </summary>
        public override void UpdateNotification()
        {
            base.UpdateNotification();
            this.SetSearchingQuest();
        }
        
        private void UpdateSearchingQuest()
        {
            // Refreshes only when the tracked quest's searching ends; other searching quests are
            // not checked until the tracked one is replaced.
            if (searchingQuest != null && !searchingQuest.IsSearching())
            {
                this.UpdateNotification();
            }
        }
        
        private void Update()
        {
            this.UpdateSearchingQuest();
        }

        private void SetSearchingQuest()
        {
            searchingQuest = null;
            if (MonoSingleton<QuestManager>.Instance.Quests == null)
            {
                return;
            }
            // Only the first match is kept; the loop returns as soon as one quest reports
            // searching.
            foreach (PlayerQuest quest in MonoSingleton<QuestManager>.Instance.Quests)
            {
                if (quest.IsSearching())
                {
                    searchingQuest = quest;
                    return;
                }
            }
        }
    }
}
