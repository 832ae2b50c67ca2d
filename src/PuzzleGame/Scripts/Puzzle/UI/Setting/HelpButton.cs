/*
 * A button that runs the base click handling first and then opens the help page address stored in
 * the game configuration of the authentication singleton's game data.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;


namespace TaltaTix.Hope.UI.Settings
{
    public class HelpButton : HopeButton
    {
        protected override void OnClicked()
        {
            base.OnClicked();
            UnityEngine.Application.OpenURL(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.HelpURL);
        }
    }
}
