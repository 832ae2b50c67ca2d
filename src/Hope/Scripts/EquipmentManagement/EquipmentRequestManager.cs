/*
 * Sends equipment upgrade, sell, lock and mark-seen requests to the backend, and brings the cached
 * player state in line with each answer when it arrives. Every public method builds a request
 * object from the Requests namespace with the current player's id and hands it to the
 * BackendService singleton. All local work happens inside the response callback, so nothing
 * changes locally until the server replies. Successful upgrades and sales update the profile and
 * inventory and then raise the equipment-changed event. The caller's callback runs last, once that
 * state is current.
 */
using System;
using TaltaTix.Utilities;
using UnityEngine;
using TaltaTix.Backend;
using TaltaTix.Hope.EquipmentManagement.Requests;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TrueSync;
using CurrentPlayer = TaltaTix.Hope.PlayerManagement.CurrentPlayer;
using TaltaTix.ErrorTracker;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.Analytics;

namespace TaltaTix.Hope.EquipmentManagement
{
    public class EquipmentRequestManager
    {
        private readonly PlayerData playerData;

        public EquipmentRequestManager(PlayerData playerData)
        {
            this.playerData = playerData;
        }

        /// <summary>
        /// On success the upgraded item replaces its old inventory entry first, and then the
        /// consumed materials in equipmentDbIds are removed. The changed event is raised only after
        /// both edits, so listeners see the final inventory. Loot boxes granted by the upgrade are
        /// added only when the array is non-empty. On failure an error dialog is shown, and the
        /// callback gets false with null equipment and null loot boxes.
        /// </summary>
        public void EnhanceEquipment(string equipmentDbId, string[] equipmentDbIds, Action<bool, PlayerEquipment, PlayerLootBox[]> callback)
        {
            var requestParam = new UpgradeEquipment.Params
            {
                PlayerID = CurrentPlayer.Profile.PlayerId,
                TargetEquipmentId = equipmentDbId,
                EquipmentDbIds = equipmentDbIds
            };

            MonoSingleton<BackendService>.Instance.SendRequest(new UpgradeEquipment(requestParam, result =>
            {
                if (result.IsSuccess)
                {
                    UpgradeEquipmentResult resultEquipments = (result as ResponseSuccess).ModelData as UpgradeEquipmentResult;
                    CurrentPlayer.UpdatePlayerProfile(resultEquipments.User);
                    CurrentPlayer.EquipmentManager.Inventory.ReplaceEquipment(resultEquipments.Equipment);
                    CurrentPlayer.EquipmentManager.Inventory.RemoveEquipments(equipmentDbIds);
                    Singleton<GameAuthentication<PlayerData, GameData>>.Instance.PlayerData.RaiseEquipmentsChanged();

                    Debug.Assert(resultEquipments.LootBoxes != null, "Loot box data should not be null");

                    if (resultEquipments.LootBoxes.Length > 0)
                    {
                        Singleton<LootBoxManager>.Instance.AddMultipleLootBoxes(resultEquipments.LootBoxes);
                    }

                    callback?.Invoke(true, resultEquipments.Equipment, resultEquipments.LootBoxes);
                }
                else
                {
                    HopeDialogHelper.ShowResponseError(result, null);
                    callback?.Invoke(false, null, null);
                }
            }));
        }

        /// <summary>
        /// Analytics sell parameters are prepared before the request is sent. On success, the entry
        /// removed from the inventory is the object passed to LogEquipmentSell. The callback runs
        /// on both outcomes, with the response's exception message as its second argument.
        /// </summary>
        public void SellEquipment(string equipmentDbId, Action<bool, string> callback)
        {
            MonoSingleton<HopeAnalytics>.Instance.Inventory.PrepareEquipmentSellParams();

            var request = new SellEquipment(CurrentPlayer.Profile.PlayerId, equipmentDbId, result =>
            {
                if (result.IsSuccess)
                {
                    SellEquipmentResult resultEquipment = (result as ResponseSuccess).ModelData as SellEquipmentResult;
                    CurrentPlayer.UpdatePlayerProfile(resultEquipment.User);

                    PlayerEquipment equipment = CurrentPlayer.EquipmentManager.Inventory.RemoveEquipment(equipmentDbId);

                    CurrentPlayer.Data.RaiseEquipmentsChanged();
                    MonoSingleton<HopeAnalytics>.Instance.Inventory.LogEquipmentSell(equipment);
                }
                callback?.Invoke(result.IsSuccess, result.ExceptionMessage);
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        /// <summary>
        /// The item is looked up only when the response arrives. Success applies the lock flag the
        /// server returns, which can differ from isLock. Failure calls ResetIsLocked on the item
        /// instead.
        /// </summary>
        public void SetEquipmentLock(string equipmentDbId, bool isLock, Action<bool> callback)
        {
            var request = new SetEquipmentLock(CurrentPlayer.Profile.PlayerId, equipmentDbId, isLock, result =>
            {
                PlayerEquipment equipment = CurrentPlayer.EquipmentManager.Inventory.GetEquipmentById(equipmentDbId);
                if (result.IsSuccess)
                {
                    SetEquipmentLockResult resultEquipment = (result as ResponseSuccess).ModelData as SetEquipmentLockResult;
                    equipment.SetIsLocked(resultEquipment.equipment.IsLocked);
                }
                else
                {
                    equipment.ResetIsLocked();
                }

                callback?.Invoke(result.IsSuccess);
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        /// <summary>
        /// Reports only success or failure to the callback. The equipments in
        /// MarkEquipmentSeenResult are not read here, and no local state changes.
        /// </summary>
        public void MarkEquipmentsSeen(System.Collections.Generic.IEnumerable<string> equipmentDbIds, System.Action<bool> callback)
        {
            MarkEquipmentsSeen.Params param = new MarkEquipmentsSeen.Params
            {
                PlayerID = CurrentPlayer.Profile.PlayerId,
                EquipmentDbIds = equipmentDbIds
            };

            MonoSingleton<BackendService>.Instance.SendRequest(new MarkEquipmentsSeen(param, result =>
            {
                callback?.Invoke(result.IsSuccess);
            }));
        }
    }
}
