/*
 * Clicking creates a news dialog through the dialog manager's factory and shows it.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.News;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class NewsButton : HopeButton
    {
        protected override void OnClicked()
        {
            NewsDialog newsDialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<NewsDialog>();
            MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(newsDialog);
        }
    }
}
