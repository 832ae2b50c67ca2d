/*
 * Settings button that toggles the Facebook login. Refresh sets the login text, then switches it
 * to the logout text while FacebookPlatform reports a login; Awake calls it once. A logged-in
 * click logs out and refreshes at once. Otherwise the click shows a SocialNotConnectedDialog and
 * refreshes the label when that dialog closes.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Social;
using TaltaTix.SocialMedia;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class ButtonFacebook : HopeButton
{
    [SerializeField]
    private Text label;

    public void Refresh()
    {
        label.text = LocalizationKeyExtension.Get("settings/dialog/button/facebook-login", null, true);
        FacebookPlatform facebook = Singleton<PlatformManager>.Instance.Get(PlatformType.Facebook) as FacebookPlatform;
        if (facebook.IsLoggedIn())
        {
            label.text = LocalizationKeyExtension.Get("settings/dialog/button/facebook-logout", null, true);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Refresh();
    }

    protected override void OnClicked()
    {
        FacebookPlatform facebook = Singleton<PlatformManager>.Instance.Get(PlatformType.Facebook) as FacebookPlatform;
        if (facebook.IsLoggedIn())
        {
            facebook.Logout();
            Refresh();
        }
        else
        {
            SocialNotConnectedDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<SocialNotConnectedDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
            // The handler is attached after ShowDialog and refreshes the label however the dialog
            // was closed.
            dialog.DialogClosed += closedDialog => Refresh();
        }
    }
}
