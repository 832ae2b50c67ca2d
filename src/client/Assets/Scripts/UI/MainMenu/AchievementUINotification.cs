/*
 * Badge count is the number of achievements in the manager's visible list that report completion.
 */
using TaltaTix.Hope.AchievementsManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class AchievementUINotification : BaseUINotification
    {
        public override int GetNotificationCount()
        {
            Debug.Assert(MonoSingleton<AchievementsManager>.Instance.VisibleAchievements != null, "Missing VisibleAchievements");
            
            // The assert only reports a missing list; this guard still returns zero so the badge
            // hides rather than throwing.
            if (MonoSingleton<AchievementsManager>.Instance.VisibleAchievements == null)
            {
                return 0;
            }
            
            int count = 0;
            foreach (PlayerAchievement achievement in MonoSingleton<AchievementsManager>.Instance.VisibleAchievements)
            {
                if (achievement.IsCompleted())
                {
                    count++;
                }
            }
            
            return count;
        }
    }
}
