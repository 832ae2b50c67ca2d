/*
 * A shop tile for a promotional product. Init deserializes the product's JSON payload, fills the
 * texts and the store's localized price, and hides the visible parts until the remote background
 * sprite arrives; OnSpriteDownloaded then reveals them and either shows a view-all button or moves
 * the buy button to x 0. Buy and view-all clicks are raised as events carrying this tile, and the
 * details dialog calls GetEndingTimeText too.
 */
using System;
using Newtonsoft.Json;
using TaltaTix.Hope.Purchase;
using TaltaTix.Hope.Shop;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Store;
using TaltaTix.Store.Model;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class ShopPromotionItem : BaseShopItem
    {
        [SerializeField]
        private Text title;

        [SerializeField]
        private Text subtitle;

        [SerializeField]
        private Text dealText;

        [SerializeField]
        private Text endTimerText;

        [SerializeField]
        private RemoteSprite backgroundPanelImage;

        [SerializeField]
        private HopeButton viewAllButton;

        [SerializeField]
        private Text HardCurrencyAmountText;

        [SerializeField]
        private Text SoftCurrencyAmountText;

        public GameProduct ProductData { get; private set; }

        public PromotionPayloadItem PayloadData { get; private set; }

        public event Action<ShopPromotionItem> BuyButtonClicked;

        public event Action<ShopPromotionItem> ViewRewardClicked;

        public void Init(GameProduct product)
        {
            ProductData = product;
            PayloadData = JsonConvert.DeserializeObject<PromotionPayloadItem>(ProductData.Payload);

            // Computed once here, from the store time at this moment.
            endTimerText.text = GetEndingTimeText();

            // Hidden until OnSpriteDownloaded, so the tile does not appear without its background;
            // the two currency amount texts are not turned back on there.
            title.gameObject.SetActive(false);
            subtitle.gameObject.SetActive(false);
            buyButton.gameObject.SetActive(false);
            viewAllButton.gameObject.SetActive(false);
            endTimerText.gameObject.SetActive(false);
            HardCurrencyAmountText.gameObject.SetActive(false);
            SoftCurrencyAmountText.gameObject.SetActive(false);

            dealText.text = PayloadData.DealTypeText;

            subtitle.text = PayloadData.SubtitleText;

            // Subscribe before setting the URL, so the handler is in place whenever the download
            // callback comes.
            backgroundPanelImage.SpriteDownloaded += OnSpriteDownloaded;
            backgroundPanelImage.SetSpriteURL(PayloadData.BackgroundImageURL);

            title.text = PayloadData.TitleText;
            title.color = PayloadData.GetColor();

            buyButton.ButtonClicked += OnClickBuy;
            buyButton.SetPrice(ProductData.StoreProduct.metadata.localizedPriceString);

            // Replaces the color set from GetColor above; the tile ends with the color parsed from
            // TitleColor.
            ColorUtility.TryParseHtmlString(PayloadData.TitleColor, out var color);
            title.color = color;
        }

        public string GetEndingTimeText()
        {
            var dateTimeRange = ProductData.GetPeriodDateTime();
            Debug.Assert(dateTimeRange != null, "Valid product should have a valid period");

            // An offer with no end, marked by DateTime.MaxValue, shows no timer text.
            if (dateTimeRange == null || dateTimeRange.EndDateTime == DateTime.MaxValue)
            {
                return string.Empty;
            }

            Debug.Assert(dateTimeRange.StartDateTime <= TAStoreService.Instance.GetStoreDateTime(), "Special offer should already started");
            // Example: an end of 18:00 and a store time of 15:30 give 2h30m, which TimeFormat
            // turns into text.
            var timeRemaining = dateTimeRange.EndDateTime - TAStoreService.Instance.GetStoreDateTime();
            return TimeFormat.Format(timeRemaining, TimeFormat.Component.Auto, 2);
        }

        private void OnClickBuy()
        {
            BuyButtonClicked?.Invoke(this);
        }

        private void OnViewAll()
        {
            ViewRewardClicked?.Invoke(this);
        }

        private void OnSpriteDownloaded()
        {
            // Unsubscribes first, so a later download on the same image does not run this layout
            // again.
            backgroundPanelImage.SpriteDownloaded -= OnSpriteDownloaded;
            title.gameObject.SetActive(true);
            buyButton.gameObject.SetActive(true);
            endTimerText.gameObject.SetActive(true);
            subtitle.gameObject.SetActive(!string.IsNullOrEmpty(PayloadData.SubtitleText));

            if (PayloadData.HasItems())
            {
                viewAllButton.gameObject.SetActive(true);
                viewAllButton.ButtonClicked += OnViewAll;
            }

            else
            {
                var rect = buyButton.GetComponent<RectTransform>();
                // With no view-all button, the buy button's anchored x is set to 0 and its y is
                // kept.
                rect.anchoredPosition = new Vector2(0, rect.anchoredPosition.y);
            }
        }
    }
}
