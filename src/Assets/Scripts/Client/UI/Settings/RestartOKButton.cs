/*
 * HopeButton subclass that overrides click handling without calling the base implementation.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.Utilities;
using TaltaTix.SocialMedia;

namespace TaltaTix.Hope.UI
{
    public class RestartOKButton : HopeButton
    {
        protected override void OnClicked()
        {
        }
        
    }
}
