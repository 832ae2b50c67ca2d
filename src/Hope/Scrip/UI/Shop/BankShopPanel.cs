/*
 * Builds the bank tab of the shop: a row of gold packs taken from game data and a row of
 * real-money gem products taken from the store service, each under its own header row registered
 * with the curve layout controller. Gem purchases go through the store service, and their buttons
 * stay disabled until the store's post-process event fires and rebuilds both rows. Gold purchases
 * show a confirm popup, check the player's balance, send a backend request, then apply the
 * returned user data, show a receive popup and log analytics. Awake parses product rewards before
 * Start builds the items that read them.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Purchase;
using TaltaTix.Hope.Shop;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.Store;
using TaltaTix.Store.Model;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using AnalyticsEnum = TaltaTix.Hope.Analytics.AnalyticsEnum;

namespace TaltaTix.Hope.UI.Shop
{
    public class BankShopPanel : BaseShopPanel
    {
        private const int itemPerRow = 3;

        private const string softCurrencyIconPath = "AssetBundles/UI/Common/CurrencyIcons/Coins0";
        private const string hardCurrencyIconPath = "AssetBundles/UI/Common/CurrencyIcons/Gem0";

        [SerializeField]
        private ShopSoftCurrencyItem shopSoftCurrencyItemPrefab;
        [SerializeField]
        private ShopHardCurrencyItem shopHardCurrencyItemPrefab;
        [SerializeField]
        private Transform contentItem;
        [SerializeField]
        private GameObject softCurrencyHeaderRow;
        [SerializeField]
        private GameObject hardCurrencyHeaderRow;
        [SerializeField]
        private HorizontalLayoutGroup rowPrefab;
        [SerializeField]
        private BankHardCurrencyShopCurveItemController bankHardCurrencyShopCurveItemController;
        [SerializeField]
        private BankSoftCurrencyShopCurveItemController bankSoftCurrencyShopCurveItemController;
        [SerializeField]
        private ShopReceiveCurrencyPopup receivePopup;

        private List<GameObject> rows = new List<GameObject>();
        private CurveHorizontalLayoutController curveController;
        /// <summary>
        /// Maps each bank-shop consumable to the reward parsed from its JSON payload; it is filled
        /// once in Init and reused by every rebuild, so a refresh does not query the store service
        /// again.
        /// </summary>
        private Dictionary<GameProduct, ProductReward> productRewardDict = new Dictionary<GameProduct, ProductReward>();
        /// <summary>
        /// Holds a deferred LINQ query, so each enumeration, including the lookup in
        /// GetGameDataSoftCurrencyShopById, sorts the current game data again.
        /// </summary>
        private IEnumerable<GameDataSoftCurrencyShop> gameDataSoftcurrencyShop;
        /// <summary>
        /// Both headers are kept so RefreshBankShop can destroy them before building new ones.
        /// </summary>
        private GameObject softCurrencyHeader;
        private GameObject hardCurrencyHeader;
        private CanvasGroup contentCanvas;


        public override ShopPanelType GetPanelType()
        {
            return ShopPanelType.Bank;
        }

        public override string GetTitle()
        {
            return "shop/bank-shop-panel/title".Get();
        }

        public override void Select()
        {
            shopDialog.SetNPC(NPC.Commander.GetNPCData());
        }

        /// <summary>
        /// Re-enables the gem buttons disabled in OnClickBuyHardCurrency, removes both headers and
        /// all items, then rebuilds in the same order as Start, gold first and gems second. It runs
        /// when the store's post-process event fires and when the gold receive popup is confirmed.
        /// </summary>
        public void RefreshBankShop()
        {
            bankHardCurrencyShopCurveItemController.EnableAllButtons(true);
            Destroy(softCurrencyHeader);
            bankSoftCurrencyShopCurveItemController.Clear();
            Destroy(hardCurrencyHeader);
            bankHardCurrencyShopCurveItemController.Clear();
            CreateSoftCurrencyItems();
            CreateConsumableItems();
        }

        private void Awake()
        {
            Init();   
            // Removed again in OnDestroy, so the panel is not called once it has been destroyed.
            StorePurchaseDoneHandler.OnPostProcessDone += RefreshBankShop;
        }
        


        private void Init()
        {
            curveController = GetComponent<CurveHorizontalLayoutController>();
            contentCanvas = contentItem.GetComponent<CanvasGroup>();
            foreach (var item in Singleton<TAStoreService>.Instance.GetAvailableConsumables(ProductGroup.BankShop))
            {
                // Indexer assignment means a product listed twice keeps its last parsed payload
                // instead of throwing.
                productRewardDict[item] = JsonConvert.DeserializeObject<ProductReward>(item.Payload);;
            }
        }

        private void Start()
        {
            CreateSoftCurrencyItems();
            CreateConsumableItems();
            // Runs after both rows and their headers are registered, so the curve is applied to
            // the complete content.
            curveController.Init(shopDialog.Curve);
        }
        

        private void CreateConsumableItems()
        {
            // Passing false to SetParent keeps the prefab's local layout values instead of
            // preserving its world position.
            hardCurrencyHeader = Instantiate(hardCurrencyHeaderRow);
            hardCurrencyHeader.transform.SetParent(contentItem, false);
            rows.Add(hardCurrencyHeader);
            curveController.AddHorizontalLayoutGroup(hardCurrencyHeader.GetComponent<HorizontalLayoutGroup>());

            // Sorted ascending by the gem amount in each reward, so rewards of 100, 500 and 50
            // appear as 50, 100, 500.
            foreach (var productReward in productRewardDict.OrderBy(key => key.Value.HardCurrency))
            {
                var shopHardCurrencyItem = bankHardCurrencyShopCurveItemController.CreateNewItem();
                shopHardCurrencyItem.Init(productReward.Key, productReward.Value);
                shopHardCurrencyItem.BuyButtonClicked += OnClickBuyHardCurrency;
            }
        }

        private void CreateSoftCurrencyItems()
        {
            softCurrencyHeader = Instantiate(softCurrencyHeaderRow);
            softCurrencyHeader.transform.SetParent(contentItem, false);
            rows.Add(softCurrencyHeader);
            curveController.AddHorizontalLayoutGroup(softCurrencyHeader.GetComponent<HorizontalLayoutGroup>());
                
            // Sorted ascending by RewardAmount, the same way the gem row is sorted.
            gameDataSoftcurrencyShop = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.SoftCurrencyShop.OrderBy(x => x.RewardAmount);
            foreach (var gameDataSoftCurrencyShop in gameDataSoftcurrencyShop)
            {
                var softCurrencyProductItem = bankSoftCurrencyShopCurveItemController.CreateNewItem();
                softCurrencyProductItem.Init(gameDataSoftCurrencyShop);
                softCurrencyProductItem.BuyButtonClicked += OnClickBuySoftCurrency;   
            }
        }

        private void OnClickBuyHardCurrency(ShopHardCurrencyItem item)
        {
            // Blocks a second store purchase while one is pending; RefreshBankShop turns the
            // buttons back on.
            bankHardCurrencyShopCurveItemController.EnableAllButtons(false);
            Singleton<TAStoreService>.Instance.Purchase(item.ProductID);
        }

        private void OnClickBuySoftCurrency(ShopSoftCurrencyItem item)
        {
            var title = "shop/bank-shop-panel/buy-gold-title".Get();
            var message = string.Format("shop/bank-shop-panel/buy-gold-message".Get(), item.Name.Get());
            
            // The callback receives false when the player declines, and nothing else happens in
            // that case.
            shopDialog.ShowPurchasePopup(title, message, item.Price, item.CurrencyID, success =>
            {
                if (!success)
                {
                    return;
                }

                // The balance is checked only after confirmation; if it is too low, a click sound
                // plays and the not-enough popup opens, tagged as a gold purchase.
                if (!CurrentPlayer.Player.IsEnoughCurrency(item.Price, item.CurrencyID))
                {
                    Singleton<SoundManager>.Instance.Play(SoundIDs.GeneralClick.Path);
                    shopDialog.ShowCurrencyNotEnoughPopup(AnalyticsEnum.PurchaseType.BuySoftCurrency, item.ItemID,
                        item.Price, item.CurrencyID);
                    return;
                }

                // The hard-currency spend sound plays before the request is sent, not after the
                // server answers.
                PlaySpendCurrencySound(CurrencyID.HardCurrency);
                PurchaseSoftCurrencyRequest(item);
            });
        }

        private void PurchaseSoftCurrencyRequest(ShopSoftCurrencyItem item)
        {
            // The overlay stays until the response arrives, since LoadingFinish is the first step
            // of the callback.
            LoadingOverlay.ShowLoading(true);

            var request = new PurchaseSoftCurrencyRequest(item.ItemID, response =>
            {
                LoadingOverlay.LoadingFinish();

                // Any failure shows the same generic error message, whatever the error contains.
                if (!response.IsSuccess)
                {
                    var resError = (ResponseError) response;
                    HopeDialogHelper.ShowMessage("shop/bank-shop-panel/purchase-error-title".Get(),
                        "shop/bank-shop-panel/purchase-error-message".Get());

                    return;
                }

                var resSuccess = (ResponseSuccess) response;
                var payload = (PurchaseSoftCurrencyResponse) resSuccess.ModelData;

                // The server's user record replaces the local one, and the change event lets
                // listeners refresh balances.
                CurrentPlayer.Data.User = payload.User;
                CurrentPlayer.Data.RaiseUserDataChanged();
                GameDataSoftCurrencyShop gameDataSoftCurrencyShop = GetGameDataSoftCurrencyShopById(item.ItemID);
                // If the item's config is not found, the user data is still updated, but no popup,
                // sound or analytics follow.
                if(gameDataSoftCurrencyShop != null)
                {
                    if (payload.FirstOffer != null)
                    {
                        Singleton<GameAuthentication<PlayerData, GameData>>.Instance.PlayerData.UpdateFirstOfferItem(
                            payload.FirstOffer);
                    }
                    var recieveTitle = "shop/bank-shop-panel/receive-gold".Get();
                    // A new popup is built for each purchase; the shop is rebuilt only when the
                    // callback reports isOk.
                    AddPopup().InitSoftCurrency(gameDataSoftCurrencyShop.RewardAmount, gameDataSoftCurrencyShop.FirstTimeExtra, item.ItemIcon.sprite, item.IsFirstTime, recieveTitle, isOk =>
                    {
                        if (isOk)
                        {
                            RefreshBankShop();
                        }
                    });

                    Singleton<SoundManager>.Instance.Play(SoundIDs.GainSoftCurrency.Path);

                    // Example: a RewardAmount of 1000 and a FirstTimeExtra of 500 log 1500 on a
                    // first purchase, and 1000 otherwise.
                    long rewardAmount = gameDataSoftCurrencyShop.RewardAmount;
                    
                    if (item.IsFirstTime)
                    {
                        rewardAmount += gameDataSoftCurrencyShop.FirstTimeExtra;
                    }
                    
                    MonoSingleton<HopeAnalytics>.Instance.Shop.LogBuySoftCurrency(item.ItemID, rewardAmount, item.Price,
                        item.IsFirstTime);
                }
            });

            MonoSingleton<Backend.BackendService>.Instance.SendRequest(request);
        }

        /// <summary>
        /// Linear search by ItemID that returns the first match, or null when none matches.
        /// </summary>
        private GameDataSoftCurrencyShop GetGameDataSoftCurrencyShopById(string itemId)
        {
            foreach (var gameDataSoftCurrencyShop in gameDataSoftcurrencyShop)
            {
                if (gameDataSoftCurrencyShop.ItemID == itemId)
                {
                    return gameDataSoftCurrencyShop;
                }
            }

            return null;
        }
        /// <summary>
        /// Creates a fresh popup instance from the serialized template on each call and hands it to
        /// the shop dialog to show.
        /// </summary>
        private ShopReceiveCurrencyPopup AddPopup()
        {
            var popup = Instantiate(receivePopup);
            shopDialog.AddPopup(popup);
            return popup;
        }
        private void OnEnable()
        {
            // Each time the panel is enabled, the content's local y is reset to 0 while x and z
            // are kept.
            contentItem.GetComponent<RectTransform>().localPosition = new Vector3(contentItem.localPosition.x, 0, contentItem.localPosition.z);
        }

        private void OnDestroy()
        {
            StorePurchaseDoneHandler.OnPostProcessDone -= RefreshBankShop;
        }
    }
}
