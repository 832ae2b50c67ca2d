/*
 * Keeps the player's loot box list, held in CurrentPlayer.Data, in step with backend replies.
 * Purchases and the free daily box add boxes, and opening a box removes it. Each add or remove
 * raises LootBoxAdded or LootBoxRemoved per box and RaiseUserDataChanged once per call. Requests
 * go through BackendService. Their reply handlers update player data first and only then invoke
 * the caller's callback, so callers see the updated state.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Dialog;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.LootBox
{
    public class LootBoxManager : Singleton<LootBoxManager>
    {
        public Action<PlayerLootBox> LootBoxAdded;
        public Action<PlayerLootBox> LootBoxRemoved;

        public PlayerLootBox[] UnseenRewardLootBoxes { get; private set; }

        /// <summary>
        /// Not a copy: changes made through this property go straight into the player's data.
        /// </summary>
        public List<PlayerLootBox> PlayerLootBoxes => CurrentPlayer.Data.LootBoxes;

        /// <summary>
        /// On failure the handler receives false, a null box, index -1 and a null model.
        /// </summary>
        public delegate void OpenLootBoxHandler(bool isSuccess, PlayerLootBox playerLootBox, int openedIndex, OpenLootBoxModel openLootBoxModel);


        public void AddLootBox(PlayerLootBox data)
        {
            Debug.Assert(!PlayerLootBoxes.Contains(data), "Loot box already exist");
            PlayerLootBoxes.Add(data);

            LootBoxAdded?.Invoke(data);

            CurrentPlayer.Data.RaiseUserDataChanged();
        }

        /// <summary>
        /// Listeners get one LootBoxAdded per box, but RaiseUserDataChanged fires only once, after
        /// the whole batch.
        /// </summary>
        public void AddMultipleLootBoxes(PlayerLootBox[] data)
        {
            foreach (PlayerLootBox lootBox in data)
            {
                Debug.Assert(!PlayerLootBoxes.Contains(lootBox), "Loot box already exist");
                PlayerLootBoxes.Add(lootBox);

                LootBoxAdded?.Invoke(lootBox);
            }

            CurrentPlayer.Data.RaiseUserDataChanged();
        }

        public void OpenLootBox(string lootBoxDatabaseID, OpenLootBoxHandler callback)
        {
            // Unity's Debug.Assert only logs, so the request is still sent when the ID is not in
            // the list.
            Debug.Assert(PlayerLootBoxes.Find(x => x.LootBoxDatabaseID == lootBoxDatabaseID) != null, "Opening loot box not found");


            var parameters = new OpenLootBox.Params()
            {
                PlayerID = CurrentPlayer.Profile.PlayerId,
                LootBoxDatabaseID = lootBoxDatabaseID
            };

            var request = new OpenLootBox(parameters, (Response response) =>
            {
                // On error the dialog is shown here, and the callback only reports failure.
                if (!response.IsSuccess)
                {
                    HopeDialogHelper.ShowResponseError(response);
                    callback.Invoke(false, null, -1, null);
                    return;
                }

                // The box and its index are read before RemoveLootBox drops them from the list.
                // The caller's openedIndex is the box's position at the time of opening.
                PlayerLootBox playerLootBox = PlayerLootBoxes.Find(x => x.LootBoxDatabaseID == lootBoxDatabaseID);
                int playerLootBoxIndex = PlayerLootBoxes.IndexOf(playerLootBox);
                RemoveLootBox(lootBoxDatabaseID);

                ResponseSuccess succcess = (ResponseSuccess)response;
                OpenLootBoxModel openModel = (OpenLootBoxModel)succcess.ModelData;
                // Must run before the player's cards and equipment are updated below, because it
                // marks items as new by comparing against the current holdings.
                openModel.SetupNewItemList();
                GameAuthentication<PlayerData, GameData>.Instance.PlayerData.UpdatePlayerCardData(openModel.Cards);
                GameAuthentication<PlayerData, GameData>.Instance.PlayerData.UpdatePlayerEquipmentData(openModel.Equipments);
                CurrentPlayer.UpdatePlayerProfile(openModel.User);
                

                callback.Invoke(true, playerLootBox, playerLootBoxIndex, openModel);
                HopeAnalytics.Instance.LootBox.LogLootBoxOpened(playerLootBox, openModel);
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        public void PurchaseLootBox(PurchaseLootBoxRequest request, Action<ResponseError> failedCallback, Action<PurchaseLootBoxModel> successCallback)
        {
            string playerID = CurrentPlayer.Profile.PlayerId;

            // The overlay is closed first in the reply handler, on both the error and the success
            // path.
            LoadingOverlay.ShowLoading();

            request.AddResponseCallback((Response response) =>
            {
                LoadingOverlay.LoadingFinish();

                if (!response.IsSuccess)
                {
                    ResponseError errorResponse = (ResponseError)response;
                    failedCallback?.Invoke(errorResponse);
                    return;
                }

                ResponseSuccess successResponse = (ResponseSuccess)response;
                PurchaseLootBoxModel purchaseLootBoxModel = (PurchaseLootBoxModel)successResponse.ModelData;

                Debug.Assert(purchaseLootBoxModel.PlayerLootBoxes.Length > 0, "Player loot box no data");

                // The profile is updated before the boxes are added, so LootBoxAdded listeners see
                // the new profile values.
                CurrentPlayer.UpdatePlayerProfile(purchaseLootBoxModel.User);
                AddMultipleLootBoxes(purchaseLootBoxModel.PlayerLootBoxes);

                successCallback?.Invoke(purchaseLootBoxModel);
            });


            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        public void GetFreeLootBox(Action callback = null)
        {
            string playerID = CurrentPlayer.Profile.PlayerId;

            var request = new GetFreeLootBoxRequest(playerID, (Response response) =>
            {
                // On failure nothing is updated, no dialog is shown and the optional callback is
                // not invoked.
                if (!response.IsSuccess)
                {
                    ResponseError error = (ResponseError)response;
                    return;
                }

                ResponseSuccess success = (ResponseSuccess)response;
                GetFreeLootBoxModel getFreeLootBoxModel = (GetFreeLootBoxModel)success.ModelData;

                Debug.Assert(getFreeLootBoxModel.FreeLootBox != null, "Player free loot box no data");

                // Adds the box, stores the daily rewards, schedules the next free box notification
                // and shows the received dialog, in that order. After that the caller's callback
                // and the analytics event run.
                AddLootBox(getFreeLootBoxModel.FreeLootBox);
                CurrentPlayer.Data.UpdateDailyRewards(getFreeLootBoxModel.DailyRewardItem);
                Singleton<PlayerManager>.Instance.ScheduleFreeLootBoxAvailableNotification();
                DisplayReceivedLootBox(getFreeLootBoxModel.FreeLootBox);
                callback?.Invoke();
                HopeAnalytics.Instance.LootBox.LogFreeDailyLootBoxReceived(getFreeLootBoxModel.FreeLootBox.LootBoxGameDataID);
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        /// <summary>
        /// Two overloads, one for a single box and one for several, both create a
        /// ReceivedLootBoxDialog and show it.
        /// </summary>
        public void DisplayReceivedLootBox(PlayerLootBox receivedLootBox)
        {
            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<ReceivedLootBoxDialog>();
            dialog.Init(receivedLootBox);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }
        public void DisplayReceivedLootBox(PlayerLootBox[] receivedLootBox)
        {
            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<ReceivedLootBoxDialog>();
            dialog.Init(receivedLootBox);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }

        public void SetUnseenRewardLootBox(PlayerLootBox[] playerLootBoxes)
        {
            UnseenRewardLootBoxes = playerLootBoxes;
        }

        /// <summary>
        /// Raises LootBoxRemoved and RaiseUserDataChanged after removal, as the add methods do.
        /// </summary>
        void RemoveLootBox(string lootBoxDatabaseID)
        {
            PlayerLootBox playerLootBox = PlayerLootBoxes.Find(x => x.LootBoxDatabaseID == lootBoxDatabaseID);
            Debug.Assert(playerLootBox != null, "Removing loot box not found");

            PlayerLootBoxes.Remove(playerLootBox);

            LootBoxRemoved?.Invoke(playerLootBox);

            CurrentPlayer.Data.RaiseUserDataChanged();
        }


    }
}
