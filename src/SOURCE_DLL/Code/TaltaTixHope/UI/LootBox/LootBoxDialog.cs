/*
 * Inventory screen for the player's loot boxes. It mirrors LootBoxManager.PlayerLootBoxes as a
 * list of 3D LootBoxItem models drawn by a renderer. Swipes from the touch controller move the
 * selection and the camera, and tapping "open now" asks the manager to open the selected box. The
 * reply arrives in OpenLootBoxResponse, which starts the opening animation from the base class.
 * Refresh switches between the inventory and empty-inventory panels and clamps the selection.
 * Manager add and remove events keep the models in step while the dialog lives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Localization;
using TaltaTix.Hope.UI.MainMenu;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;

namespace TaltaTix.Hope.UI.LootBox
{
    public class LootBoxDialog : BaseLootBoxDialog
    {
        const int swipeSensitivePercentage = 2;

        [SerializeField]
        [NotNull]
        LootBoxDialogTouchController touchController;

        [SerializeField]
        [NotNull]
        Text boxName;

        [SerializeField]
        [NotNull]
        Text boxDetail;

        [SerializeField]
        [NotNull]
        Text inventoryEmptyText;

        [SerializeField]
        [NotNull]
        Text currentSelectIndex;

        [SerializeField]
        [NotNull]
        private LootBoxInventoryRenderer lootBoxRenderer;

        [SerializeField]
        [NotNull]
        GameObject inventoryPanel;

        [SerializeField]
        [NotNull]
        GameObject emptyInventoryPanel;

        [SerializeField]
        [NotNull]
        private LootBoxInfoButton infoButton;

        [SerializeField]
        [NotNull]
        GameObject buyMoreButton;

        [SerializeField]
        [NotNull]
        HopeButton openNowButton;

        [SerializeField]
        [NotNull]
        private QuestButton questButton;

        [SerializeField]
        [NotNull]
        Text buyMoreText;

        [SerializeField]
        [NotNull]
        PrefabPlaceholder topBarPlaceholder;

        [SerializeField]
        Color emptyInventoryHighlightWord;

        /// <summary>
        /// boxSelectingIndex indexes both this list and PlayerLootBoxes, so the code relies on both
        /// keeping the same order and count.
        /// </summary>
        List<LootBoxItem> lootBoxObjects = new List<LootBoxItem>();

        bool isInventoryEmpty;

        /// <summary>
        /// Stays within 0 to lootBoxObjects.Count - 1; swipe handlers stop at the ends and Refresh
        /// resets out-of-range values to 0.
        /// </summary>
        int boxSelectingIndex;

        /// <summary>
        /// Remembers which slot was opened so OpenNextLootBox can reselect it after that box is
        /// removed from the list.
        /// </summary>
        int lastOpenedLootBoxIndex;

        bool isShowingLootBoxInfo;

        LootBoxSoundPlayer soundPlayer = new LootBoxSoundPlayer();

        public event Action<bool> OpenLootBoxResponseReceived;

        /// <summary>
        /// After the opened box is removed, the next box takes its index. If it was the last one,
        /// Refresh resets the index to 0 before opening.
        /// </summary>
        public void OpenNextLootBox()
        {
            Debug.Assert(isInventoryEmpty == false, "No loot box, Player should not allow to open next one");
            boxSelectingIndex = lastOpenedLootBoxIndex;
            Refresh();
            OnTapOpen();
        }

        public LootBoxInventoryRenderer GetLootBoxRenderer()
        {
            return lootBoxRenderer;
        }

        #region Life cycle
        protected override void OnCreated()
        {
            base.OnCreated();
            // Hides currency on the top bar instantiated into the placeholder.
            var topBar = topBarPlaceholder.Instantiate<TopBar>();
            topBar.SetShowCurrency(false);

            lootBoxRenderer.Init();
            lootBoxRenderer.gameObject.SetActive(true);
            // Lets touches that start on the renderer's object count as swipes instead of UI
            // touches.
            touchController.SetAllowTouchGameObject(lootBoxRenderer.gameObject);

            infoButton.OnButtonClicked += OpenInfoDialog;

            LootBoxManager.Instance.LootBoxAdded += OnLootBoxAdded;
            LootBoxManager.Instance.LootBoxRemoved += OnLootBoxRemoved;
            touchController.SwipedLeft += OnSwipeLeft;
            touchController.SwipedRight += OnSwipeRight;
            openNowButton.ButtonClicked += OnTapOpen;

            // Refresh runs before the models exist. With any boxes owned, the index 0 >= 0 check
            // resets the selection and refreshes the renderer.
            Refresh();
            CreatePlayerLootBoxes();

            string noLootBoxMessage = LocalizationKeyExtension.Get("lootbox/inventory/empty");
            // The localized text takes the highlight colour as hex digits, such as "FF8000",
            // through its {0} placeholder.
            inventoryEmptyText.text = string.Format(noLootBoxMessage, ColorUtility.ToHtmlStringRGB(emptyInventoryHighlightWord));
            buyMoreText.text = LocalizationKeyExtension.Get("common/buttons/buy-more");
        }

        protected override void OnActive()
        {
            base.OnActive();
            Refresh();

            // Swipes are ignored while there is nothing to select.
            touchController.enabled = !isInventoryEmpty;
            if (!isInventoryEmpty)
            {
                soundPlayer.PlayAmbientSound();
            }
        }

        protected override void OnInactive()
        {
            base.OnInactive();
            // While the info dialog covers this one, the model, touch input and ambient sound stay
            // active so the box stays visible behind it.
            if (!isShowingLootBoxInfo)
            {
                lootBoxRenderer.SetRender(false);
                touchController.enabled = false;
                soundPlayer.StopAmbientSound();
            }
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            LootBoxManager.Instance.LootBoxAdded -= OnLootBoxAdded;
            LootBoxManager.Instance.LootBoxRemoved -= OnLootBoxRemoved;
        }

        #endregion

        #region Refresh
        void Refresh()
        {
            // With three boxes and index 3 left after a removal, the index resets to 0 and the
            // renderer refreshes; otherwise the camera moves to the kept index.
            isInventoryEmpty = LootBoxManager.Instance.PlayerLootBoxes.Count == 0;
            lootBoxRenderer.SetRender(!isInventoryEmpty);
            if (isInventoryEmpty)
            {
                inventoryPanel.SetActive(false);
                emptyInventoryPanel.SetActive(true);
                openNowButton.gameObject.SetActive(false);
                questButton.gameObject.SetActive(true);
            }
            else
            {
                inventoryPanel.SetActive(true);
                openNowButton.gameObject.SetActive(true);
                questButton.gameObject.SetActive(false);
                emptyInventoryPanel.SetActive(false);
                if (boxSelectingIndex >= lootBoxObjects.Count)
                {
                    boxSelectingIndex = 0;
                    lootBoxRenderer.Refresh();
                }
                else
                {
                    lootBoxRenderer.MoveCameraToIndex(boxSelectingIndex);
                }
                UpdateInfo();
            }
        }

        void CreatePlayerLootBoxes()
        {
            foreach (var lootBox in LootBoxManager.Instance.PlayerLootBoxes)
            {
                var newLootBox = CreateLootBoxItem(lootBox, init:true);
                lootBoxObjects.Add(newLootBox);
                lootBoxRenderer.AddTargetModel(newLootBox.gameObject);
            }
        }
        #endregion

        #region UI Interaction
        void OnSwipeLeft()
        {
            // Swiping left moves to the next box; at the last index nothing happens and no sound
            // plays.
            if (boxSelectingIndex >= lootBoxObjects.Count - 1)
            {
                return;
            }
            SoundManager.Instance.Play(SoundIDs.ScrollingLootBox.Path);
            boxSelectingIndex += 1;
            lootBoxRenderer.MoveCameraToIndex(boxSelectingIndex);
            UpdateInfo();
        }

        void OnSwipeRight()
        {
            if (boxSelectingIndex <= 0)
            {
                return;
            }
            SoundManager.Instance.Play(SoundIDs.ScrollingLootBox.Path);
            boxSelectingIndex -= 1;
            lootBoxRenderer.MoveCameraToIndex(boxSelectingIndex);
            UpdateInfo();
        }

        void OnTapOpen()
        {
            Debug.Assert(LootBoxManager.Instance.PlayerLootBoxes.Count != 0);
            // Input stays off until OpenLootBoxResponse re-enables it.
            touchController.enabled = false;
            if (CheckInventorySlot())
            {
                OpenLootBox();
            }
        }

        void OpenInfoDialog()
        {
            isShowingLootBoxInfo = true;
            // Records the open state so OnInactive keeps the scene alive while the info dialog is
            // on top.
            var playerLootBox = LootBoxManager.Instance.PlayerLootBoxes[boxSelectingIndex];
            var lootBoxInfoDialog = DialogManager.Instance.Factory.Create<LootBoxInfoDialog>();
            lootBoxInfoDialog.Init(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataLootBoxByID(playerLootBox.LootBoxGameDataID));
            lootBoxInfoDialog.DialogClosed += OnLootBoxInfoClose;
            DialogManager.Instance.ShowDialog(lootBoxInfoDialog);
        }

        void OnLootBoxInfoClose(BaseDialog dialog)
        {
            isShowingLootBoxInfo = false;
            // Unsubscribes so the closed dialog no longer holds this handler.
            dialog.DialogClosed -= OnLootBoxInfoClose;
        }


        #endregion

        #region HTTP
        void OpenLootBox()
        {
            // The overlay stays up until OpenLootBoxResponse calls LoadingFinish.
            LoadingOverlay.ShowLoading();

            lastOpenedLootBoxIndex = boxSelectingIndex;

            LootBoxManager.Instance.OpenLootBox(LootBoxManager.Instance.PlayerLootBoxes[boxSelectingIndex].LootBoxDatabaseID, OpenLootBoxResponse);
        }


        #endregion

        #region Player loot box changed
        void OnLootBoxAdded(PlayerLootBox lootBox)
        {
            var newLootBox = CreateLootBoxItem(lootBox, init: true);
            lootBoxObjects.Add(newLootBox);
            lootBoxRenderer.AddTargetModel(newLootBox.gameObject);
        }

        void OnLootBoxRemoved(PlayerLootBox lootBox)
        {
            // Matched by database ID, not by index, because the removed box's position in the list
            // is not passed.
            var lootBoxToBeRemoved = lootBoxObjects.Find(element => element.PlayerLootBox.LootBoxDatabaseID == lootBox.LootBoxDatabaseID);
            Debug.Assert(lootBoxToBeRemoved != null, "Removed loot box not found");
            lootBoxObjects.Remove(lootBoxToBeRemoved);
            lootBoxRenderer.RemoveTargetModel(lootBoxToBeRemoved.gameObject);
            Destroy(lootBoxToBeRemoved.gameObject);
        }
        #endregion


        protected override void OpenLootBoxResponse(bool isSuccess, PlayerLootBox playerLootBox, int inventoryIndex, OpenLootBoxModel openLootBoxModel)
        {
            // Listeners are told the result before any early return, so they also hear of
            // failures. Touch is re-enabled using the emptiness from the last Refresh.
            OpenLootBoxResponseReceived?.Invoke(isSuccess);
            LoadingOverlay.LoadingFinish();
            touchController.enabled = !isInventoryEmpty;

            if (!isSuccess)
            {
                return;
            }
            lootBoxRenderer.SetRender(false);
            ShowOpeningLootBoxAnimation(playerLootBox, inventoryIndex, openLootBoxModel);
        }

        void UpdateInfo()
        {
            var playerLootBox = LootBoxManager.Instance.PlayerLootBoxes[boxSelectingIndex];
            var gameLootBoxData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataLootBoxByID(playerLootBox.LootBoxGameDataID);
            string lootBoxName = LocalizationKeyExtension.Get(gameLootBoxData.LocalizationName);
            boxName.text = lootBoxName;
            boxDetail.text = string.Format(LocalizationKeyExtension.Get("lootbox/inventory/lootbox-detail"), playerLootBox.PVPRank, playerLootBox.PlayerLevel);
            // Shown 1-based, so index 1 of three boxes reads "2/3".
            currentSelectIndex.text = string.Format("{0}/{1}", boxSelectingIndex + 1, lootBoxObjects.Count);
        }
    }
}
