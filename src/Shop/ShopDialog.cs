/*
 * Hosts the shop: tabbed panels, a top bar, an NPC panel and stacked confirmation or card popups.
 * Each tab toggle reports its selection through OnSelected. OnSelected lazily instantiates the
 * matching panel from its prefab and swaps it in, unless a BeforeTabChange handler vetoes the
 * switch, in which case the previous toggle is turned back on. The chosen tab is kept in
 * tabToChangeWhenActive, so a tab requested while the dialog is inactive, or the one last shown,
 * is applied when the dialog becomes active again. All popups share one overlay whose visibility
 * follows a count of open popups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Transition;
using TaltaTix.UI;
using TaltaTix.Utilities;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Localization;
using TaltaTix.Hope.Analytics;
using TaltaTix.Store;
using TaltaTix.Purchase;
using TaltaTix.Log;
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;
using UnityEngine.UI;
using AnalyticsEnum = TaltaTix.Hope.Analytics.AnalyticsEnum;

namespace TaltaTix.Hope.UI.Shop{
    public class ShopDialog : BaseDialog
    {
        /// <summary>
        /// Returns false to block a switch from the first panel type to the second.
        /// </summary>
        public delegate bool BeforeTabChangeDelegate(ShopPanelType beforeType, ShopPanelType afterType);

        /// <summary>
        /// Inspector-configured pairing of a tab toggle with its panel prefab; panel starts null
        /// and is filled by InstantiatePanel the first time its tab is chosen.
        /// </summary>
        [Serializable]
        private class PanelData
        {
            public ShopPanelType type;
            public ShopTabToggle toggle;
            public BaseShopPanel panel;
            public BaseShopPanel panelPrefab;
        }

        [SerializeField] private ToggleGroup tabPanel = null;
        [SerializeField] private Transform contentPanel = null;
        [SerializeField] private TransitionOverlay popupHolder = null;
        [SerializeField] private Transform popupContent = null;
        [SerializeField] private PanelData[] panelsData = null;
        private Common.NpcPanel npcUI = null;
        [SerializeField] private PrefabPlaceholder npcPanelPlaceholder = null;
        [SerializeField] private ShopConfirmationPopup confirmationPopupPrefab = null;
        [SerializeField] private ShopCardPopup cardPopupPrefab = null;
        [SerializeField] private PrefabPlaceholder topBarPlaceHolder = null;
        [SerializeField] private CharacterShopAvatarRenderer characterShopAvatarRenderer = null;
        [SerializeField] private Text titleText = null;
        [SerializeField] private PrefabPlaceholder curvePlaceholder = null;
        [SerializeField] private Transform npcHolder = null;

        /// <summary>
        /// Built in OnCreated from panelsData; indexing with a type not present in panelsData
        /// throws KeyNotFoundException.
        /// </summary>
        private Dictionary<ShopPanelType, PanelData> panelTypeToPanelData = new Dictionary<ShopPanelType, PanelData>();
        private TopBar topBar = null;
        private BaseShopPanel selectingPanel = null;
        private ShopPanelType currentPanelType;
        /// <summary>
        /// Tab to show on the next OnActive; it defaults to Promotion and is overwritten on every
        /// accepted selection.
        /// </summary>
        private ShopPanelType tabToChangeWhenActive = ShopPanelType.Promotion;

        /// <summary>
        /// Number of popups added but not yet closed; the overlay hides and the NPC returns to
        /// npcHolder only when this drops back to zero.
        /// </summary>
        private int popupCount;

        public UICurve Curve
        {
            get;
            private set;
        }

        public event BeforeTabChangeDelegate BeforeTabChange;
        public override DialogLayer GetDialogLayer => DialogLayer.Normal;
        /// <summary>
        /// True only while OnSelected is turning the previous toggle back on after a veto, so
        /// ShopTabToggle ignores that change.
        /// </summary>
        public bool IsForceChangeTab
        {
            get; private set;
        }

        protected override void OnCreated()
        {
            base.OnCreated();

            Curve = curvePlaceholder.Instantiate<UICurve>();
            topBar = topBarPlaceHolder.Instantiate<TopBar>();

            foreach (PanelData panelData in panelsData)
            {
                // Dictionary.Add throws if two entries in panelsData share a type.
                panelTypeToPanelData.Add(panelData.type, panelData);
                // Toggles must know the dialog before they fire, since their handler calls back
                // into it.
                panelData.toggle.Init(this);
            }

            IsForceChangeTab = false;
            ValriVex.SetColor(LogChannel.InAppPurchase, Color.red);
            MonoSingleton<HopeAnalytics>.Instance.Shop.LogOpenShop();
        }
        protected override void OnActive()
        {
            base.OnActive();
            // Applies the pending or last-shown tab each time the dialog is activated.
            SelectTab(tabToChangeWhenActive);
        }

        //called when toggle is selected
        public void OnSelected(ShopPanelType type)
        {
            // The tab switch sound is skipped for the very first selection, when no panel has been
            // shown yet.
            if (selectingPanel != null)
            {
                Singleton<SoundManager>.Instance.Play(SoundIDs.TabSwitch.Path, false, 1.0f);
            }


            // With no subscriber the switch always proceeds; with several subscribers, C# uses the
            // return value of the last handler invoked.
            if (BeforeTabChange == null || BeforeTabChange(currentPanelType, type))
            {
                currentPanelType = type;

                if (panelTypeToPanelData[type].panel == null)
                {
                    InstantiatePanel(type);
                }

                BaseShopPanel panelOfNextType = panelTypeToPanelData[type].panel;
                BaseShopPanel oldPanel = selectingPanel;
                // Remembering the tab lets OnActive restore it after the dialog is hidden and
                // shown again.
                tabToChangeWhenActive = panelOfNextType.GetPanelType();
                if (selectingPanel != null)
                {
                    selectingPanel.gameObject.SetActive(false);
                }

                panelOfNextType.gameObject.SetActive(true);
                selectingPanel = panelOfNextType;

                // The old panel is notified only after the new one is active, and before the new
                // panel's Select runs.
                if (oldPanel != null)
                {
                    oldPanel.OnDeselect();
                }

                panelOfNextType.Select();
                titleText.text = panelOfNextType.GetTitle();
            }
            else
            {
                // Turning the previous toggle back on would otherwise re-enter OnSelected through
                // ShopTabToggle; the flag suppresses that for the duration of the assignment.
                IsForceChangeTab = true;
                panelTypeToPanelData[selectingPanel.GetPanelType()].toggle.isOn = true;
                IsForceChangeTab = false;
            }
        }

        public void AddPopup(BaseShopPopup popup)
        {
            popupCount++;
            // A show coroutine starts for every popup, even when the overlay is already showing.
            StartCoroutine(popupHolder.ShowOverlay());

            popup.transform.SetParent(popupContent, false);
            // Each popup decrements the count through its own Closed subscription.
            popup.Closed += OnPopupClosed;
            // npcUI must already exist, created by SetNPC; while popups are open it is moved
            // directly under the dialog's transform.
            npcUI.gameObject.transform.SetParent(transform);
        }

        private void OnPopupClosed()
        {
            popupCount--;
            if (popupCount == 0)
            {
                npcUI.gameObject.transform.SetParent(npcHolder);
                StartCoroutine(popupHolder.HideOverlay());
            }
        }

        private void InstantiatePanel(ShopPanelType panelType)
        {
            PanelData panel = panelTypeToPanelData[panelType];
            // Parented with worldPositionStays false so it takes the content panel's layout, and
            // left inactive until OnSelected enables it.
            BaseShopPanel  panelGameObject = Instantiate(panel.panelPrefab);
            panelGameObject.transform.SetParent(contentPanel, false);

            panelGameObject.SetDialog(this);

            panelGameObject.gameObject.SetActive(false);
            panel.panel = panelGameObject;
        }

        public void HideTabPanel()
        {
            tabPanel.gameObject.SetActive(false);
        }

        public Text GetTitleElement()
        {
            return titleText;
        }

        public void SetNPC(NPCData npcData, bool showLevel = true)
        {
            // The NPC panel is created once from its placeholder; later calls only replace its
            // data.
            if (npcUI == null)
            {
                npcUI = npcPanelPlaceholder.Instantiate<Common.NpcPanel>();
            }

            npcUI.SetData(npcData, showLevel);
        }

        public void SelectTab(ShopPanelType panelType)
        {
            // When the dialog is active, turning the toggle on drives OnSelected through the
            // toggle's listener; when it is inactive, the request is stored for OnActive.
            if (gameObject.activeInHierarchy)
            {
                panelTypeToPanelData[panelType].toggle.isOn = true;
            }
            else
            {
                tabToChangeWhenActive = panelType;
            }
        }

        public ShopConfirmationPopup ShowMessagePopup(string title, string message, Action<bool> callback)
        {
            ShopConfirmationPopup dialog = Instantiate(confirmationPopupPrefab);

            dialog.InitMessage(title, message, callback);

            dialog.SetButtonsSound(SoundIDs.Confirm, SoundIDs.CancelButton);

            AddPopup(dialog);

            return dialog;
        }

        public BackButton GetBackButton()
        {
            return topBar.GetBackButton();
        }

        public CharacterShopAvatarRenderer GetCharacterShopAvatarRenderer()
        {
            return characterShopAvatarRenderer;
        }

        public ShopConfirmationPopup ShowPurchasePopup(string title, string message, long price, CurrencyID currencyId, Action<bool> callback)
        {           
            ShopConfirmationPopup dialog = Instantiate(confirmationPopupPrefab);

            dialog.InitPurchase(title, message, price, currencyId, callback);

            // The confirm sound is null here; purchase callers such as SkillShopPanel play a
            // currency-spend sound themselves after their balance check passes.
            dialog.SetButtonsSound(null, SoundIDs.CancelButton);

            AddPopup(dialog);

            return dialog;
        }

        public CommonModalDialog ShowCurrencyNotEnoughPopup(AnalyticsEnum.PurchaseType purchaseType, string productID, long productPrice, CurrencyID currencyID)
        {
            // The currency's localized name is inserted into both the title and the description
            // strings.
            string currencyName = Singleton<TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataCurrencyByID(currencyID).LocalizationName.Get();
            string title = string.Format("shop/shop-dialog/insufficient-title".Get(), currencyName);
            string description = string.Format("shop/shop-dialog/insufficient-description".Get(), currencyName);
          
            CommonModalDialog dialog = HopeDialogHelper.ShowConfirmation(title, description, (result) => 
                    {
                        if (result)
                        {
                            // Confirming jumps to the Bank tab, which is deferred to OnActive if
                            // the dialog is not active.
                            SelectTab(ShopPanelType.Bank);
                        }
                    });

            dialog.SetYesButtonText("common/buttons/get-more".Get());

            // The shortfall is logged when the popup is shown, whatever the player then chooses.
            MonoSingleton<HopeAnalytics>.Instance.Shop.LogNotEnoughCurrency(purchaseType, productID, productPrice, currencyID);

            return dialog;
        }

        public void ShowCardPopup(PlayerCard card, string title)
        {
            ShopCardPopup dialog = Instantiate(cardPopupPrefab);
            // Card popups share the popup count and overlay through AddPopup.
            dialog.Init(card, title);
            AddPopup(dialog);
        }
    }
}
