/*
 * Shows the current player's match list and opens the deck popup or a replay for a chosen match.
 * When activated, it requests the history from the backend and adds one fixed-height row per
 * result to the render controller. The controller then calls back into CreateItem and RemoveItem
 * as rows come and go. Those methods rent and return MatchHistoryElement objects from a named pool
 * and track them in matchHistoryItems. Clicking a row's deck button opens the shared detail popup.
 * Clicking watch, either on a row or in the popup, requests the replay data and hands it to the
 * replay manager.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MatchHistory;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Pooling;
using TaltaTix.UI.Optimize;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.MatchHistory
{
  using Debug = UnityEngine.Debug;

  /// <summary>
  /// This dialog contains MatchHistory data, which is region of user's History
  /// </summary>
  public class MatchHistoryDialog : BaseDialog
  {
    /// <summary>
    /// Key of the pool shared by CreateItem, RemoveItem and OnDestroy.
    /// </summary>
    private const string itemPoolName = "replay_element";

    [SerializeField]
    private MatchHistoryElement historyItemPrefab = null;
    [SerializeField]
    private PoolOptions poolOption;
    [SerializeField]
    private MatchHistoryRenderController renderController = null;
    [SerializeField]
    private MatchHistoryDetailPopup detailPopup = null;
    [SerializeField]
    private Transform historyContents = null;
    [SerializeField]
    private GameObject noReplayPanel = null;
    /// <summary>
    /// Height given to every row; the render controller uses it to size the scroll content before
    /// any row is built.
    /// </summary>
    [SerializeField]
    private float contentHeight = 250f;
    /// <summary>
    /// Elements currently rented and not yet returned; OnDestroy returns whatever is left in it.
    /// </summary>
    private List<MatchHistoryElement> matchHistoryItems = new List<MatchHistoryElement>();

    public override DialogLayer GetDialogLayer { get { return DialogLayer.Normal; } }

    #region Private methods

    protected override void OnCreated()
    {
      base.OnCreated();
      // Hides the popup before Init, so OnEnable, and with it the grid sizing, runs only when the
      // popup is first shown.
      detailPopup.gameObject.SetActive(false);
      detailPopup.Init();
      detailPopup.WatchButtonClicked += OnClickedWatch;
    }

    protected override void OnActive()
    {
      base.OnActive();
      // Skips the reload when base.OnActive leaves the dialog hidden.
      if (TransitionState == TransitionStates.Hidden)
        return;
      // The pool must exist before the render controller calls CreateItem; later activations reuse
      // it.
      MonoSingleton<PoolManager>.Instance.CreatePoolIfNotExists(itemPoolName, historyItemPrefab, poolOption);

      LoadingOverlay.ShowLoading();
      MatchHistoryRequest request = new MatchHistoryRequest(
          new MatchHistoryRequest.Params()
          {
            PlayerID = CurrentPlayer.Profile.PlayerId
          },
          (response) =>
          {
            // Hides the loading overlay on failure as well as on success, before the early return.
            LoadingOverlay.LoadingFinish();
            if (!response.IsSuccess)
            {
              HopeDialogHelper.ShowResponseError(response);
              return;
            }
            ResponseSuccess responseSuccess = response as ResponseSuccess;
            var modelData = responseSuccess.ModelData as HistoryMatchDataResults;

            // Clears the rows from any earlier activation so that reopening does not duplicate the
            // list.
            renderController.Clear();
            noReplayPanel.SetActive(modelData.MatchResults.Length == 0);
            foreach (MatchResult matchResult in modelData.MatchResults)
            {
              renderController.AddRowInfo(contentHeight, new MatchHistoryRenderPayload(matchResult));
            }
            // Called after all rows are added so the content size covers the whole list.
            renderController.InitContentSizeAndPosition();
          });
      MonoSingleton<BackendService>.Instance.SendRequest(request);
    }

    public MatchHistoryElement CreateItem(MatchResult matchResult)
    {
      // Called by the render controller when a row needs visible content. The element comes from
      // the pool rather than being instantiated, so it is subscribed to here and unsubscribed in
      // RemoveItem.
      MatchHistoryElement item = MonoSingleton<PoolManager>.Instance.RentObject(itemPoolName, historyContents) as MatchHistoryElement;
      item.Init(matchResult);
      item.transform.SetParent(historyContents, false);
      item.DeckButtonClicked += OnClickedDeck;
      item.WatchButtonClicked += OnClickedWatch;
      matchHistoryItems.Add(item);
      return item;
    }
    public void RemoveItem(MatchHistoryElement item)
    {
      item.DeckButtonClicked -= OnClickedDeck;
      item.WatchButtonClicked -= OnClickedWatch;
      Debug.Assert(matchHistoryItems.Contains(item), "Removing item not exist");
      matchHistoryItems.Remove(item);
      // Handlers are detached before the element goes back to the pool, so a later renter does not
      // call this dialog for an old row.
      MonoSingleton<PoolManager>.Instance.ReturnObject(item);
    }
    private void OnClickedWatch(MatchResult matchResult)
    {
      LoadingOverlay.ShowLoading();
      // Replays are looked up by the match's RoomID together with the current player's ID.
      MatchReplayRequest request = new MatchReplayRequest(
          new MatchReplayRequest.Params()
          {
            PlayerID = CurrentPlayer.Profile.PlayerId,
            RoomID = matchResult.RoomID
          },
          (response) =>
          {
            LoadingOverlay.LoadingFinish();
            if (!response.IsSuccess)
            {
              HopeDialogHelper.ShowResponseError(response);
              return;
            }
            ResponseSuccess responseSuccess = response as ResponseSuccess;
            var modelData = responseSuccess.ModelData as MatchReplayData;
            Singleton<ReplayManager>.Instance.StartMatchReplayFlow(modelData, matchResult);
          });
      MonoSingleton<BackendService>.Instance.SendRequest(request);
    }

    private void OnClickedDeck(MatchResult matchResult)
    {
      detailPopup.Show(matchResult);
    }

    private void OnDestroy()
    {
      // The pool manager may already be gone during teardown; in that case the remaining elements
      // are not returned.
      if (MonoSingleton<PoolManager>.HasInstance)
      {
        foreach (MatchHistoryElement item in matchHistoryItems)
        {
          MonoSingleton<PoolManager>.Instance.ReturnObject(item);
        }
      }
    }

    #endregion

  }
}
