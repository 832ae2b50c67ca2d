/*
 * Bridges the generic pooled vertical renderer to the achievements dialog: when a row comes into
 * view it passes the row's achievement to the dialog to rent an item, and when the row leaves it
 * hands the rendered object back to be returned to the pool.
 */
using TaltaTix.UI.Optimize;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.AchievementsManagement
{
    public class AchievementItemRenderController : VerticalPooledRenderer
    {
        [SerializeField, NotNull]
        private AchievementsDialog dialog;


        protected override RectTransform CreateRowContent(RowInfo info)
        {
            // The dialog adds every row with this payload type, so the cast holds for the rows it
            // creates.
            var payload = info.Payload as AchievementItemRenderPayload;
            
            return dialog.CreateAchievementItem(
                payload.PlayerAchievement
            );
        }
        
        protected override void RemoveRowContent(RowInfo info)
        {
            dialog.RemoveAchievementItem(info.RenderedObject);
        }
    }

    public class AchievementItemRenderPayload
    {
        public UserAuthentication.PlayerAchievement PlayerAchievement;


        public AchievementItemRenderPayload(UserAuthentication.PlayerAchievement playerAchievement)
        {
            this.PlayerAchievement = playerAchievement;
        }
    }
}
