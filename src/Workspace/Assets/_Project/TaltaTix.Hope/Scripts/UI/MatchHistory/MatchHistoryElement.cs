/*
 * Draws one row of the match history list and is reused through the pool. Init stores a match
 * result and fills the result panel. The profile and clan buttons open their dialogs directly. The
 * deck and watch buttons only raise events carrying the stored match, which the owning dialog
 * handles. Button handlers are attached when the element is rented and detached when it is
 * returned. Returning it also clears the outward events, so a reused element carries no listeners
 * from its previous row.
 */
using System;
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MatchHistory;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.Pooling;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.MatchHistory
{
  public class MatchHistoryElement : PoolObject
  {
    [SerializeField]
    private MatchHistoryResultPanel resultPanel = null;
    [SerializeField]
    private HopeButton watchButton = null;
    [SerializeField]
    private HopeButton deckButton = null;

    [SerializeField]
    public HopeButton playerInfoButton = null;
    [SerializeField]
    public HopeButton playerClanInfoButton = null;

    [SerializeField]
    public HopeButton opponentInfoButton = null;
    [SerializeField]
    public HopeButton opponentClanInfoButton = null;

    /// <summary>
    /// Kept between rentals, so a reused element still holds its previous match until Init is
    /// called again.
    /// </summary>
    private MatchResult matchResult;

    public event Action<MatchResult> WatchButtonClicked;
    public event Action<MatchResult> DeckButtonClicked;

    #region Public methods

    public void Init(MatchResult matchResult)
    {
      this.matchResult = matchResult;
      resultPanel.Setup(matchResult);
    }
    public override void OnRented()
    {
      base.OnRented();
      // Reapplies the previously held match on reuse; MatchHistoryDialog.CreateItem then calls
      // Init with the new match right after renting.
      if (matchResult != null)
      {
        Init(matchResult);
      }
      watchButton.ButtonClicked += OnClickedWatchButton;
      deckButton.ButtonClicked += OnClickedDeckButton;
      playerInfoButton.ButtonClicked += OnClickedPlayerInfoButton;
      playerClanInfoButton.ButtonClicked += OnClickedPlayerClanInfoButton;
      opponentInfoButton.ButtonClicked += OnClickedOpponentInfoButton;
      opponentClanInfoButton.ButtonClicked += OnClickedOpponentClanInfoButton;
    }

    public override void OnReturned()
    {
      base.OnReturned();
      watchButton.ButtonClicked -= OnClickedWatchButton;
      deckButton.ButtonClicked -= OnClickedDeckButton;
      playerInfoButton.ButtonClicked -= OnClickedPlayerInfoButton;
      playerClanInfoButton.ButtonClicked -= OnClickedPlayerClanInfoButton;
      opponentInfoButton.ButtonClicked -= OnClickedOpponentInfoButton;
      opponentClanInfoButton.ButtonClicked -= OnClickedOpponentClanInfoButton;
      //Clean up event action
      WatchButtonClicked = null;
      DeckButtonClicked = null;
    }

    public void OnClickedPlayerInfoButton()
    {
      PlayerProfileDialog profileDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<PlayerProfileDialog>();
      profileDialog.SetPlayer(matchResult.PlayerID);
      MonoSingleton<DialogManager>.Instance.ShowDialog(profileDialog);
    }

    public void OnClickedPlayerClanInfoButton()
    {
      // The button does nothing when the player has no clan ID.
      if (!String.IsNullOrEmpty(matchResult.PlayerClanID))
      {
        ClanDialog.Show(matchResult.PlayerClanID);
      }
    }

    public void OnClickedOpponentInfoButton()
    {
      PlayerProfileDialog profileDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<PlayerProfileDialog>();
      profileDialog.SetPlayer(matchResult.OpponentID);
      MonoSingleton<DialogManager>.Instance.ShowDialog(profileDialog);
    }

    public void OnClickedOpponentClanInfoButton()
    {
      if (!String.IsNullOrEmpty(matchResult.OpponentClanID))
      {
        ClanDialog.Show(matchResult.OpponentClanID);
      }
    }
    #endregion

    private void OnClickedDeckButton()
    {
      DeckButtonClicked?.Invoke(matchResult);
    }

    private void OnClickedWatchButton()
    {
      WatchButtonClicked?.Invoke(matchResult);
    }
  }
}
