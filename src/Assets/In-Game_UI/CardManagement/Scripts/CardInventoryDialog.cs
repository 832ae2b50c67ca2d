/*
 * Card deck screen for one preset. It shows the preset panel, the average stamina and three card
 * panels (owned collection, cards still to be found and locked cards) laid out through a
 * CardRenderController on a curve. Init must run before OnCreated, which builds the panels and
 * starts a coroutine that enables scrolling and sorting once the layout has rendered. Clicking a
 * card opens a single shared CardInfoDialog, cleared again when it closes. Sort and preset changes
 * are fanned out to the panels through the SortTypeChanged and PresetUpdate delegates. Closing
 * saves dirty presets and the cards marked as seen.
 */
namespace TaltaTix.UI.CardManagement
{
    using System;
    using System.Collections;
    using TaltaTix.Dialog;
    using TaltaTix.Hope.CardManagement;
    using TaltaTix.Hope.PlayerManagement;
    using TaltaTix.Hope.PresetManagement;
    using TaltaTix.Hope.Sound;
    using TaltaTix.Hope.UI;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UI.Inventory;
    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.Hope.Utilities;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;
    using UnityEngine;
    using UnityEngine.UI;

    public class CardInventoryDialog : BaseDialog
    {
        /// <summary>
        /// Row height passed to the render controller for every card panel row.
        /// </summary>
        private const float cardRowHeight = 244f;

        /// <summary>
        /// Multicast delegates that the panels subscribe to in the Add…Panel methods, so one sort
        /// or preset change reaches every subscribed panel.
        /// </summary>
        public Action<SortLoopButton.SortType> SortTypeChanged;
        public Action<CardPreset> PresetUpdate;

        [SerializeField][NotNull] private CardPresetPanel presetPanel;
        [SerializeField][NotNull] private RectTransform cardPresetConatiner;
        [SerializeField][NotNull] private ScrollRect cardCollectionScrollRect;
        [SerializeField][NotNull] private PrefabPlaceholder curvePlaceholder;
        [SerializeField][NotNull] private CardsPanel cardCollectionPanel;
        [SerializeField][NotNull] private GameDataCardsPanel cardToBeFoundPanel;
        [SerializeField][NotNull] private GameDataCardsPanel lockedPanel;
        [SerializeField][NotNull] private Text averageText;
        [SerializeField][NotNull] private CanvasGroup contentCanvas;
        [SerializeField][NotNull] private CardRenderController renderController;
        [SerializeField][NotNull] private GameObject sortButtonContainer;
        [SerializeField][NotNull] private SortLoopButton sortButton;
        [SerializeField][NotNull] private InventoryPresetInfoPanel presetInfoPanel;
        [SerializeField][NotNull] private PrefabPlaceholder topBarPlaceholder;
        [SerializeField][NotNull] private Animator cardCollectionAnimator;
        [SerializeField][NotNull] private Text presetCollectionText;
        [SerializeField] private Color presetCollectionTextColor;

        private CardInfoDialog infoDialog;
        private bool isInitialized;
        private int editingPresetID;
        private Coroutine waitingAnimTransitionEndRoutine;

        private UICurve curve;

        public override DialogLayer GetDialogLayer
        {
            get { return DialogLayer.Normal; }
        }

        /// <summary>
        /// Stores the preset to edit and fills the info panel. OnCreated asserts that this has run
        /// first.
        /// </summary>
        public void Init(int editingPresetID)
        {
            this.editingPresetID = editingPresetID;
            PresetInfo presetInfo = CurrentPlayer.PresetManager.GetPresetInfo(editingPresetID);
            this.presetInfoPanel.SetupCardInventoryPresetInfo(presetInfo);
            this.isInitialized = true;
        }

        /// <summary>
        /// Null input is ignored. Only the first call after the info dialog closes creates and
        /// initializes it with this card; later calls only show the existing dialog if it is
        /// inactive.
        /// </summary>
        public void ShowInfoDialog(GameDataCard gameDataCard)
        {
            if (gameDataCard == null)
            {
                return;
            }

            if (this.infoDialog == null)
            {
                this.infoDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<CardInfoDialog>();
                this.infoDialog.DialogClosed += this.OnInfoDialogClosed;
                this.infoDialog.Init(this, null, gameDataCard, null);
            }
            
            if (!this.infoDialog.gameObject.activeSelf)
            {
                MonoSingleton<DialogManager>.Instance.ShowDialog(this.infoDialog);
            }
        }

        /// <summary>
        /// Unlike the game-data overload, an existing info dialog is pointed at the clicked card
        /// with SetCard. A new one is given the preset panel's current preset so equipping works.
        /// </summary>
        public void ShowInfoDialog(PlayerCard playerCard)
        {
            Debug.Assert(playerCard != null);
            if (this.infoDialog == null)
            {
                this.infoDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<CardInfoDialog>();
                this.infoDialog.DialogClosed += this.OnInfoDialogClosed;
                this.infoDialog.Init(this, playerCard, playerCard.GetGameData(), this.presetPanel.Preset);
            }

            this.infoDialog.SetCard(playerCard);
            if (!this.infoDialog.gameObject.activeSelf)
            {
                MonoSingleton<DialogManager>.Instance.ShowDialog(this.infoDialog);
            }
        }

        public RectTransform GetCardPresetConatiner()
        {
            return this.cardPresetConatiner;
        }

        public ScrollRect GetCardCollectionScrollRect()
        {
            return this.cardCollectionScrollRect;
        }

        /// <summary>
        /// Searches only the preset panel's holders, matching by game data ID. It logs an assertion
        /// and returns null when the card is not in the preset.
        /// </summary>
        public CardHolder GetCardHolderByID(string cardID)
        {
            foreach (CardHolder holder in this.presetPanel.GetAllCardHolders())
            {
                if (holder.PlayerCard != null && holder.PlayerCard.GameDataID == cardID)
                {
                    return holder;
                }
            }

            Debug.LogAssertion("Upgradeable card should in deck");
            return null;
        }

        protected override void OnCreated()
        {
            Debug.Assert(this.isInitialized);
            this.curve = this.curvePlaceholder.Instantiate<UICurve>();
            this.renderController.Init(this.curve);

            this.CreateInventory();
            // The wait runs on the global coroutine starter rather than on this dialog, so
            // OnDestroy has to stop it explicitly.
            this.waitingAnimTransitionEndRoutine = GlobalCoroutineStarter.Instance.StartCoroutine(this.WaitForCardCollectionPanelTransitionEnded());

            // Scrolling and sorting stay off until the wait coroutine sees the render controller
            // finish adding visible items.
            this.cardCollectionScrollRect.enabled = false;
            this.sortButtonContainer.SetActive(false);
        }

        private void OnDestroy()
        {
            GlobalCoroutineStarter.Instance.StopCoroutine(this.waitingAnimTransitionEndRoutine);
            this.waitingAnimTransitionEndRoutine = null;
        }

        /// <summary>
        /// The layout is built only once the collection animator is active and enabled; the
        /// controls are switched on only after the visible items exist.
        /// </summary>
        private IEnumerator WaitForCardCollectionPanelTransitionEnded()
        {
            if (this.cardCollectionAnimator.isActiveAndEnabled == false)
            {
                yield return new WaitUntil(() => this.cardCollectionAnimator.isActiveAndEnabled == true);
            }

            this.InitRenderLayout();
            yield return new WaitUntil(() => this.renderController.FinishedAddingVisibleItems);

            this.cardCollectionScrollRect.enabled = true;
            this.sortButtonContainer.SetActive(true);
        }

        protected override void OnActive()
        {
            base.OnActive();
            // Empty slots of the edited preset are filled each time the dialog becomes active,
            // before the average stamina is shown.
            CurrentPlayer.CardManager.GetPreset(this.editingPresetID).FillEmptySlots();
            this.SetAverageStaminaText();
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            // These saves persist the preset edits made while the dialog was open and the seen
            // marks set in CreateInventory.
            CurrentPlayer.PresetManager.SaveDirtyPresets(true);
            CurrentPlayer.CardManager.SaveMarkCardsAsSeen();
        }

        /// <summary>
        /// The panels re-sort through the delegate first, then the render controller refreshes what
        /// is shown.
        /// </summary>
        private void OnSortTypeChanged(SortLoopButton.SortType sortType)
        {
            this.SortTypeChanged?.Invoke(sortType);
            this.renderController.Refresh();
        }

        /// <summary>
        /// A preset change is forwarded to the collection panel, the curve layout is rebuilt from
        /// scratch and the average is recomputed.
        /// </summary>
        private void OnPresetUpdated(CardPreset preset)
        {
            this.PresetUpdate?.Invoke(preset);
            this.InitRenderLayout();
            this.SetAverageStaminaText();
        }

        /// <summary>
        /// Wires the preset panel and sort button, initializes the three panels, then marks all
        /// cards of the preset's weapon type as seen.
        /// </summary>
        private void CreateInventory()
        {
            this.presetPanel.SetPreset(this.editingPresetID);
            this.presetPanel.HideAllNewCardIcons();
            this.presetPanel.CardClicked += this.OnCardClicked;
            this.presetPanel.PresetUpdated += this.OnPresetUpdated;
            this.presetPanel.DisplayWeaponTypeIcons(true);
            this.sortButton.SortTypeChanged += this.OnSortTypeChanged;
            this.sortButton.SetTargetSound(SoundIDs.TabSwitch);
            this.AddCardCollectionPanel();
            this.AddCardToBeFoundPanel();
            this.AddLockedPanel();

            var weaponType = CurrentPlayer.PresetManager.GetPresetInfo(this.editingPresetID).WeaponType;
            CurrentPlayer.CardManager.MarkCardsAsSeen(weaponType);
        }

        private void SetAverageStaminaText()
        {
            Debug.Assert(this.averageText != null, "AverageText cannot be null");
            // Text is the localized title followed by the preset's average stamina, separated by a
            // space.
            this.averageText.text = string.Format("{0} {1}", "inventory/deck/title-avg".Get(), this.presetPanel.Preset.GetAverageStamina().ToString());
        }

        private void AddCardCollectionPanel()
        {
            // Only the collection panel receives card clicks and preset updates; the other two
            // panels only react to sort changes.
            this.cardCollectionPanel.Init(this.presetPanel);
            this.cardCollectionPanel.CardClicked += this.OnCardClicked;
            this.SortTypeChanged += this.cardCollectionPanel.OnSortTypeChanged;
            this.PresetUpdate += this.cardCollectionPanel.OnPresetUpdated;
        }

        private void AddCardToBeFoundPanel()
        {
            this.cardToBeFoundPanel.Init(this);
            this.SortTypeChanged += this.cardToBeFoundPanel.OnSortTypeChanged;
        }

        private void AddLockedPanel()
        {
            this.lockedPanel.Init(this);
            this.SortTypeChanged += this.lockedPanel.OnSortTypeChanged;
        }

        private void OnCardClicked(CardHolder cardHolder)
        {
            if (cardHolder.PlayerCard != null)
            {
                this.ShowInfoDialog(cardHolder.PlayerCard);
            }
            else
            {
                this.ShowInfoDialog(cardHolder.DataCard);
            }
        }

        private void OnInfoDialogClosed(BaseDialog dialog)
        {
            this.infoDialog = null;
        }

        /// <summary>
        /// The controller is cleared first, so each rebuild lays out the three panels again, in
        /// this order, without duplicates. The content canvas becomes visible only after sizes and
        /// positions are set.
        /// </summary>
        private void InitRenderLayout()
        {
            this.renderController.Clear();
            this.AddContentToCurveLayout(this.cardCollectionPanel);
            this.AddContentToCurveLayout(this.cardToBeFoundPanel);
            this.AddContentToCurveLayout(this.lockedPanel);

            this.renderController.InitContentSizeAndPosition();

            this.contentCanvas.alpha = 1f;
        }

        /// <summary>
        /// Each panel adds a static row for its own RectTransform, followed by its cards at the
        /// fixed row height.
        /// </summary>
        private void AddContentToCurveLayout(BaseCardsPanel cardsPanel)
        {
            this.renderController.AddStaticRow(cardsPanel.GetComponent<RectTransform>());
            this.renderController.AddCardPanel(cardsPanel, cardRowHeight);
        }

        /// <summary>
        /// The top bar is created from its placeholder, and the preset collection text takes its
        /// color from the serialized field.
        /// </summary>
        private void Awake()
        {
            this.topBarPlaceholder.Instantiate<TopBar>();
            this.presetCollectionText.color = this.presetCollectionTextColor;
        }
    }
}
