/*
 * A button that runs the base click handling and then opens the store page address held in the
 * game configuration's Android store entry.
 */
using TaltaTix.Hope.UI.Common;
using UnityEngine;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Settings
{
    public class RateUsButton : HopeButton
    {
        protected override void OnClicked()
        {
            base.OnClicked();
            Application.OpenURL(GetStoreURL());
        }

        private string GetStoreURL()
        {
            return Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.StoreAndroid;
        }
    }
}
