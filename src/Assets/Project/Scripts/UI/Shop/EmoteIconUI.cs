/*
 * Emote tile used in two modes. Inventory mode is built from an emote the player owns and has an
 * active toggle; shop mode is built from game data and has a buy button or a purchased marker.
 * Which Init was called decides the mode, because RefreshUI picks shop mode only when emoteShop is
 * set. Buy clicks go out through ClickedBuyButton, previews open a dialog, and toggling activation
 * sends a request and redraws from the response.
 */
using System;
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class EmoteIconUI : MonoBehaviour
    {
        public event Action<EmoteIconUI> ClickedBuyButton;

        [SerializeField] [NotNull] Text emoteNameText;
        [SerializeField] [NotNull] Image emoteIcon;

        [SerializeField] [NotNull] HopeButton previewButton;

        [SerializeField] [NotNull] HopeButton activeButton;
        [SerializeField] [NotNull] GameObject onSprite;
        [SerializeField] [NotNull] GameObject offSprite;
        [SerializeField] [NotNull] Text activeText;
        [SerializeField] Color textOffColor;
        [SerializeField] Color textOnColor;

        [SerializeField] [NotNull] ShopBuyButton buyButton;

        [SerializeField] [NotNull] GameObject purchasedButtonRoot;

        public GameDataEmote GameDataEmote { get; private set; }

        public PlayerEmote PlayerEmote { get; private set; }

        public bool IsBought { get; private set; }

        EmoteShopPanel emoteShop;

        /// <summary>
        /// Button handlers are attached once here, not in Init, so calling Init again on a tile
        /// does not stack them.
        /// </summary>
        void Awake()
        {
            activeButton.ButtonClicked += OnClickActiveButton;
            buyButton.ButtonClicked += OnClickBuyButton;
            previewButton.ButtonClicked += OnClickPreviewButton;
        }

        /// <summary>
        /// Inventory mode: clears the shop fields so RefreshUI takes the inventory branch.
        /// </summary>
        public void Init(PlayerEmote playerEmote)
        {
            PlayerEmote = playerEmote;
            GameDataEmote = null;
            emoteShop = null;
            Setup(PlayerEmote.GetGameData().LocalizationName.Get(), PlayerEmote.GetGameData().GetEmoteSprite());
            RefreshUI();
        }

        /// <summary>
        /// Shop mode: clears PlayerEmote. A null shop here would switch the tile to inventory mode.
        /// </summary>
        public void Init(GameDataEmote gameDataEmote, EmoteShopPanel emoteShop)
        {
            Debug.Assert(emoteShop != null, "Emote shop should not be null");
            GameDataEmote = gameDataEmote;
            PlayerEmote = null;
            this.emoteShop = emoteShop;
            Setup(GameDataEmote.LocalizationName.Get(), GameDataEmote.GetEmoteSprite());
            RefreshUI();
        }

        public void RefreshUI()
        {
            if (emoteShop == null)
            {
                RefreshInventory();
            }
            else
            {
                RefreshShop();
            }
        }

        /// <summary>
        /// Removes every external subscriber of ClickedBuyButton, for example before a pooled tile
        /// is handed out again. The internal button handlers stay.
        /// </summary>
        public void ClearListeners()
        {
            ClickedBuyButton = null;
        }

        /// <summary>
        /// Shows the active toggle with localized text, colour and on/off sprites that match
        /// PlayerEmote.IsActive, and hides both the buy and the purchased widgets.
        /// </summary>
        void RefreshInventory()
        {
            Debug.Assert(PlayerEmote != null, "PlayerEmote should not be null");
            activeButton.gameObject.SetActive(true);
            activeText.text = PlayerEmote.IsActive
                ? "inventory/emote-dialog/emote-active".Get()
                : "inventory/emote-dialog/emote-inactive".Get();
            activeText.color = PlayerEmote.IsActive ? textOnColor : textOffColor;
            onSprite.gameObject.SetActive(PlayerEmote.IsActive);
            offSprite.gameObject.SetActive(!PlayerEmote.IsActive);
            buyButton.gameObject.SetActive(false);
            purchasedButtonRoot.SetActive(false);
        }

        void RefreshShop()
        {
            Debug.Assert(GameDataEmote != null, "GameDataEmote should not be null");
            // An emote counts as bought when any of the player's emotes has the same game data id.
            // The result decides between the purchased marker and the buy button.
            IsBought =
                PlayerManagement.CurrentPlayer.Data.Emotes.Any(
                    x => x.GameDataID == GameDataEmote.ID);
            purchasedButtonRoot.SetActive(IsBought);
            // The price is set even when the emote is bought, though the button is then hidden.
            buyButton.SetPrice(GameDataEmote.HardCurrencyPrice, CurrencyID.HardCurrency);
            buyButton.gameObject.SetActive(!IsBought);
            activeButton.gameObject.SetActive(false);
            onSprite.gameObject.SetActive(false);
            offSprite.SetActive(false);
        }

        void Setup(string emoteName, Sprite emoteSprite)
        {
            emoteNameText.text = emoteName;
            emoteIcon.sprite = emoteSprite;
        }

        void OnClickPreviewButton()
        {
            EmotePreviewDialog emotePreviewDialog =
                MonoSingleton<DialogManager>.Instance.Factory.Create<EmotePreviewDialog>();
            // Inventory mode previews from the owned emote's game data; shop mode also passes the
            // shop panel.
            if (emoteShop == null)
            {
                Debug.Assert(PlayerEmote != null, "Player emote should not be null");
                emotePreviewDialog.Init(PlayerEmote.GetGameData());
            }
            else
            {
                Debug.Assert(GameDataEmote != null, "Game data emote should not be null");
                emotePreviewDialog.Init(GameDataEmote, emoteShop);
            }

            MonoSingleton<DialogManager>.Instance.ShowDialog(emotePreviewDialog);
        }

        void OnClickBuyButton()
        {
            ClickedBuyButton?.Invoke(this);
        }

        void OnClickActiveButton()
        {
            // Refuses to deactivate the last active emote: with one active emote, clicking it does
            // nothing, and with two, the deactivation request is sent. Activating is not blocked
            // here.
            if (PlayerEmote.IsActive && PlayerManagement.CurrentPlayer.Player.EmoteManager.Inventory
                .CurrentActivatedEmotes().Count <= 1) return;
            LoadingOverlay.ShowLoading();
            PlayerManagement.CurrentPlayer.EmoteManager.SetEmoteActivateRequest(PlayerEmote.GameDataID,
                !PlayerEmote.IsActive,
                response =>
                {
                    LoadingOverlay.LoadingFinish();
                    // On failure the overlay closes and the tile keeps its old state. On success
                    // PlayerEmote is replaced by the emote in the response model and the tile is
                    // redrawn.
                    if (!response.IsSuccess) return;
                    var successResponse = (Backend.ResponseSuccess) response;
                    var model = (Emote.ActivationEmoteModel) successResponse.ModelData;
                    PlayerEmote = model.Emote;
                    RefreshUI();
                });
        }
    }
}
