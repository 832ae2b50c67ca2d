/*
 * Badge on a collapsible bar that sums the counts of the badges inside it, but only while the bar
 * is collapsed. Awake subscribes to the bar's Collapsed and Expanded events and OnDestroy removes
 * those handlers. Expanding hides this badge and makes its count zero. Collapsing makes it count
 * again and refreshes it at once.
 */
using TaltaTix.Hope.UI.Common;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class CollapsibleBarUINotification : BaseUINotification
    {
        [UnityEngine.SerializeField] 
        private CollapsibleBar      collapsibleBar;
        
        [UnityEngine.SerializeField] 
        private BaseUINotification[] notificationUnit;

        /// <summary>
        /// Starts true, so counts are reported until the bar's first Expanded event.
        /// </summary>
        private bool isShow;
        
        public override int GetNotificationCount()
        {
            // With the bar expanded or no children assigned, zero is returned, so any refresh from
            // UINotificationController keeps the icon hidden.
            if (isShow && notificationUnit != null && notificationUnit.Length > 0)
            {
                int numNotification = 0;
                foreach (var ntcUnit in notificationUnit)
                {
                    numNotification += ntcUnit.GetNotificationCount();
                }

                return numNotification;
            }

            return 0;
        }
        
        private void Awake()
        {
            this.isShow = true;
            collapsibleBar.Collapsed += this.ShowOnCollapse;
            collapsibleBar.Expanded += this.HideOnExpand;
        }
        
        private void HideOnExpand()
        {
            this.isShow = false;
            SetActiveNotification(false);
        }

        private void ShowOnCollapse()
        {
            this.isShow = true;
            UpdateNotification();
        }
        
        private void OnDestroy()
        {
            collapsibleBar.Collapsed -= this.ShowOnCollapse;
            collapsibleBar.Expanded -= this.HideOnExpand;
        }
    }
}
