/*
 * Shop panel that lists special offer products from the store service as promotion items on a
 * curved horizontal layout. Items are built once the store reports purchases are ready and are
 * rebuilt after each finished purchase. Each item's buy button starts a store purchase, and its
 * view button opens an offer details dialog. Both subscriptions made in Awake are removed on
 * destroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Purchase;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Store;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Localization;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Shop
{
    public class PromotionShopPanel : BaseShopPanel
    {
        [Header("Special Promotion")]
        [SerializeField]
        private Transform promotionContent = null;
        [SerializeField]
        private ShopPromotionItem promotionItemPrefab = null;

        [SerializeField]
        private CurveHorizontalLayoutController curveController = null;
        [SerializeField]
        private GameObject noOfferText = null;
        /// <summary>
        /// Tracks the spawned items so a refresh can destroy them.
        /// </summary>
        private readonly List<ShopPromotionItem> shopPromotionItems = new List<ShopPromotionItem>();
        public override ShopPanelType GetPanelType()
        {
            return ShopPanelType.Promotion;
        }

        public override string GetTitle()
        {
            return "shop/promotion-shop-panel/title".Get();
        }

        public override void Select()
        {
            shopDialog.SetNPC(UserAuthentication.NPC.Commander.GetNPCData(),false);
        }

        private void Awake()
        {
            Debug.Assert(promotionContent != null, "PromotionContent cannot be null");
            Debug.Assert(promotionItemPrefab != null, "PromotionItemPrefab cannot be null");
            // If the store is not ready yet, InitProduct runs later from PurchaseReady; otherwise
            // it runs right away.
            if(Singleton<TAStoreService>.Instance.IsPurchaseReady)
            {
                InitProduct();
            }
            else
            {
                Singleton<TAStoreService>.Instance.PurchaseReady += InitProduct;
            }
            StorePurchaseDoneHandler.OnPostProcessDone += RefreshPromotionProduct;
        }

        private void Start()
        {
            // InitProduct may already have registered items with curveController in Awake before
            // this Init runs.
            curveController.Init(shopDialog.Curve);
        }

        private void InitProduct()
        {
            IEnumerable<Store.Model.GameProduct> promotionProduct = Singleton<TAStoreService>.Instance.GetAvailableConsumables((int)ConsumableProduct.SpecialOffer);
            // A null result builds nothing and leaves noOfferText as it was.
            if (promotionProduct != null)
            {
                GenerateSpecialPromotionItems(promotionProduct);
            }
        }



        private void GenerateSpecialPromotionItems(IEnumerable<Store.Model.GameProduct> promotionProduct)
        {
            // noOfferText is shown only when the store returns no products at all; if every
            // product is filtered out below, it stays hidden and the content is left empty.
            if (promotionProduct.Count() == 0)
            {
                noOfferText.SetActive(true);
                return;
            }

            noOfferText.SetActive(false);

            int i = 0;
            foreach (var product in promotionProduct)
            {
                // A product is listed if it is not one-time, or if IsFirstTimePurchase is true for
                // its store product ID. Example: a one-time offer for which that check returns
                // false is skipped, and i is not advanced.
                bool isNotOneTimePurchase = !product.OneTimePurchase || CurrentPlayer.Data.IsFirstTimePurchase(product.GetStoreProductID());
                if (isNotOneTimePurchase)
                {
                    var promotion = Instantiate(promotionItemPrefab);
                    promotion.gameObject.transform.SetParent(promotionContent, false);
                    promotion.Init(product);
                    promotion.BuyButtonClicked += OnBuyButtonClicked;
                    promotion.ViewRewardClicked += OnViewAllButtonClicked;

                    // i counts only listed items, so they take sibling indexes 0, 1, 2 in product
                    // order, ahead of any other children of promotionContent.
                    promotion.transform.SetSiblingIndex(i);
                    i++;

                    shopPromotionItems.Add(promotion);
                    curveController.AddHorizontalLayoutGroup(promotion.GetComponent<HorizontalLayoutGroup>());
                }
            }
        }

        private void OnBuyButtonClicked(ShopPromotionItem item)
        {
            Singleton<TAStoreService>.Instance.Purchase(item.ProductData);
        }

        private void OnViewAllButtonClicked(ShopPromotionItem item)
        {
            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<OfferDetailsDialog>();
            dialog.SetData(item);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }

        private void RefreshPromotionProduct()
        {
            // activeSelf reads only this object's own flag; while it is off, the refresh is
            // skipped and the existing items stay.
            if (!gameObject.activeSelf)
            {
                return;
            }
            for (int i = 0; i < shopPromotionItems.Count; i++)
            {
                Destroy(shopPromotionItems[i].gameObject);
            }
            shopPromotionItems.Clear();
            // The layout groups are cleared too, so the curve controller drops the destroyed items
            // before InitProduct registers new ones.
            curveController.ClearHorizontalLayoutGroup();
            InitProduct();
        }

        private void OnDestroy()
        {
            // Removing InitProduct is harmless even if Awake never added it.
            Singleton<TAStoreService>.Instance.PurchaseReady -= InitProduct;
            StorePurchaseDoneHandler.OnPostProcessDone -= RefreshPromotionProduct;
        }
    }
}
