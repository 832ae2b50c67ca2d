/*
 * A shop error popup that plays the open sound in Init and wires its close button there; clicking
 * close plays the close sound, then closes through the base popup.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class PurchaseErrorPopup : BaseShopPopup
    {
        [SerializeField]
        private Text message;

        [SerializeField]
        private HopeButton closeButton;

        public void Init()
        {
            SoundManager.Instance.Play(SoundIDs.PopupOpen.Path, false, 1.0f);

            closeButton.ButtonClicked += OnClickedCloseButton;
        }

        private void OnClickedCloseButton()
        {
            SoundManager.Instance.Play(SoundIDs.PopupClose.Path, false, 1.0f);
            Close();
        }
    }
}
