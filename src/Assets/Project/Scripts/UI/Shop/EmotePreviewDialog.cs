// The dialog an emote's preview button opens, from the emote inventory or the emote shop: the emote's name and
// icon, its animation played on the preview's animator, and in the shop its price unless the player owns it: the price
// button buys the emote as the shop's emote tab does.
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class EmotePreviewDialog : BaseDialog
    {
        [SerializeField] [NotNull] Text emoteNameText;
        [SerializeField] [NotNull] Image emoteIcon;
        [SerializeField] [NotNull] Animator previewAnimator;
        [SerializeField] [NotNull] ShopBuyButton priceButton;
        [SerializeField] [NotNull] HopeButton closeButton;

        GameDataEmote emote;
        EmoteShopPanel emoteShop;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        void Awake()
        {
            closeButton.ButtonClicked += Close;
            priceButton.ButtonClicked += OnClickPriceButton;
        }

        public void Init(GameDataEmote gameDataEmote)
        {
            Setup(gameDataEmote);
            priceButton.gameObject.SetActive(false);
        }

        public void Init(GameDataEmote gameDataEmote, EmoteShopPanel emoteShop)
        {
            Debug.Assert(emoteShop != null, "Emote shop should not be null");
            Setup(gameDataEmote);
            emote = gameDataEmote;
            this.emoteShop = emoteShop;
            bool isBought = PlayerManagement.CurrentPlayer.Data.Emotes.Any(x => x.GameDataID == gameDataEmote.ID);
            priceButton.SetPrice(gameDataEmote.HardCurrencyPrice, CurrencyID.HardCurrency);
            priceButton.gameObject.SetActive(!isBought);
        }

        void Setup(GameDataEmote gameDataEmote)
        {
            emoteNameText.text = gameDataEmote.LocalizationName.Get();
            emoteIcon.sprite = gameDataEmote.GetEmoteSprite();
            previewAnimator.Play(gameDataEmote.AnimationStateName);
        }

        // The shop's confirmation shows in the shop dialog, under this one.
        void OnClickPriceButton()
        {
            Close();
            emoteShop.BuyEmote(emote);
        }
    }
}
