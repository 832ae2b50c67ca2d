/*
 * Sends emote activation, deactivation and purchase requests to the backend and applies each
 * successful reply to the player's EmoteInventory. ActivateEmoteRequest and DeactiveEmoteRequest
 * share a base class that adds the player and emote IDs, and they differ only in the action name.
 * EmoteManager picks one of them and sends both kinds of reply through a single handler. Failed
 * replies show an error dialog. Successful ones update the inventory, raise its change or add
 * event, invoke the caller's callback and then log analytics.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Shop;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.Emote
{
    /// <summary>
    /// Reply payload for both activation actions; its Emote carries the state the server ended
    /// with, which ActivationEmoteResponse reads.
    /// </summary>
    public class ActivationEmoteModel : ResponseData
    {
        [Newtonsoft.Json.JsonProperty("emote")]
        public PlayerEmote Emote { get; private set; }
    }

    public class ActivateEmoteRequest : ActivationEmoteRequest
    {
        public ActivateEmoteRequest(string emoteID, Action<Response> responseCallback) : base(emoteID, responseCallback)
        {
        }

        public override string ActionName => "set_emote_active";
    }

    public abstract class ActivationEmoteRequest : GameRequest
    {
        /// <summary>
        /// The player ID is read from the current profile at construction, so a profile must
        /// already be loaded; the asserts only log and do not stop the request from being built.
        /// </summary>
        public ActivationEmoteRequest(string emoteID, Action<Response> responseCallback): base(responseCallback)
        {
            string playerId = CurrentPlayer.Profile.PlayerId;
            Debug.Assert(!string.IsNullOrEmpty(playerId), "PlayerID must be set!!");
            Debug.Assert(!string.IsNullOrEmpty(emoteID), "EmoteID must be set!!");
            AddParameter("player_id",playerId);
            AddParameter("emote_id", emoteID);
        }

        /// <summary>
        /// Names the type of the reply's ModelData, which ActivationEmoteResponse casts to.
        /// </summary>
        public override Type ModelDataType => typeof(ActivationEmoteModel);

        /// <summary>
        /// Left empty here; each concrete subclass supplies the backend action name.
        /// </summary>
        public override string ActionName => string.Empty;
    }

    public class DeactiveEmoteRequest : ActivationEmoteRequest
    {
        public DeactiveEmoteRequest(string emoteID, Action<Response> responseCallback) : base(emoteID, responseCallback)
        {
        }

        public override string ActionName => "set_emote_deactivate";
    }

    public class EmoteManager
    {
        public readonly EmoteInventory Inventory;
        
        private Player player;
        

        /// <summary>
        /// Callback of the request whose reply is being handled; it is set right before
        /// ActivationEmoteResponse runs and cleared after it is invoked.
        /// </summary>
        private Action<Response> setActivationEmoteResponse;

        public EmoteManager(Player player)
        {
            this.player = player;
            Inventory = new EmoteInventory(player.Data);
        }

        /// <summary>
        /// isActive true sends set_emote_active and false sends set_emote_deactivate; response is
        /// called with the raw reply on both success and failure.
        /// </summary>
        public void SetEmoteActivateRequest(string emoteID, bool isActive, Action<Response> response)
        {
            Debug.Assert(Inventory.PlayerEmotes.Find(element => element.GameDataID == emoteID) != null,"Emote ID not found in player inventory");

            // The caller's callback is stored only when the reply arrives, just before the shared
            // handler reads and clears it, so each reply reaches its own callback even when
            // several requests are pending.
            Action<Response> handler = r =>
            {
                setActivationEmoteResponse = response;
                ActivationEmoteResponse(r);
            };
            ActivationEmoteRequest request;
            if (isActive)
            {
                request = new ActivateEmoteRequest(emoteID, handler);
            }
            else
            {
                request = new DeactiveEmoteRequest(emoteID, handler);
            }

            BackendService.Instance.SendRequest(request);
        }

        /// <summary>
        /// price is used only for the analytics entry; callback receives the reply's success flag,
        /// after the inventory has been updated on success or the dialog shown on failure.
        /// </summary>
        public void PurchaseEmote(string emoteID, long price, Action<bool> callback)
        {
            PurchaseEmoteRequest
                request = new PurchaseEmoteRequest(emoteID, response =>
                {
                    if (!response.IsSuccess)
                    {
                        ResponseError errorData = (ResponseError) response;
                        HopeDialogHelper.ShowMessage($"Error:{errorData.StatusCode}", errorData.ExceptionMessage, null);
                        callback?.Invoke(response.IsSuccess);
                        return;
                    }

                    ResponseSuccess responseSuccess = (ResponseSuccess) response;
                    PurchaseEmoteModel model = (PurchaseEmoteModel) responseSuccess.ModelData;
                    // The reply's User is applied to the current profile before the emote is added
                    // and listeners are notified.
                    CurrentPlayer.UpdatePlayerProfile(model.User, true);

                    Inventory.AddEmote(model.Emote);
                    Inventory.RaiseEmotesAdded(model.Emote);

                    callback?.Invoke(response.IsSuccess);
                    
                    HopeAnalytics.Instance.Shop.LogBuyEmote(emoteID, price);
                });
            BackendService.Instance.SendRequest(request);
        }

        /// <summary>
        /// Shared reply handler for activation and deactivation.
        /// </summary>
        private void ActivationEmoteResponse(Response response)
        {
            if (!response.IsSuccess)
            {
                ResponseError errorData = (ResponseError) response;
                HopeDialogHelper.ShowMessage($"Error:{errorData.StatusCode}", errorData.ExceptionMessage, null);
                if (setActivationEmoteResponse != null)
                {
                    setActivationEmoteResponse(response);
                    setActivationEmoteResponse = null;
                }

                return;
            }

            ResponseSuccess responseSuccess = (ResponseSuccess) response;
            ActivationEmoteModel activationEmoteModel = (ActivationEmoteModel) responseSuccess.ModelData;
            // Uses the IsActive value returned by the server rather than the flag that was
            // requested, so the inventory follows the backend's state.
            Inventory.SetEmoteActivation(activationEmoteModel.Emote.GameDataID, activationEmoteModel.Emote.IsActive);
            Inventory.RaiseEmotesChanged(activationEmoteModel.Emote);

            // The caller is notified before analytics logging, and the field is cleared so a later
            // reply cannot reuse this callback.
            if (setActivationEmoteResponse != null)
            {
                setActivationEmoteResponse(response);
                setActivationEmoteResponse = null;
            }

            ///////////////////////Analysis Record/////////////////////
            HopeAnalytics.Instance.Inventory.LogEmoteEquipChanged(activationEmoteModel.Emote);
            ///////////////////////Analysis Record/////////////////////
        }
    }
}
