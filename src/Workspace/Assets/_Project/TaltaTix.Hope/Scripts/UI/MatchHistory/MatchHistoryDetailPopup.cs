/*
 * Shows one past match in a popup: a result panel on top, the player's deck in the left grid and
 * the opponent's deck in the right grid. Init must run once before the first Show. It reads the
 * deck size from the game config, builds that many card holders per side and hooks up the buttons.
 * Show then refills the same holders for each match instead of creating new ones. The first time
 * the popup is enabled, it waits until the end of the frame and then sizes the grid cells from the
 * rendered panel sizes. The watch button does not start a replay itself; it raises
 * WatchButtonClicked with the current match for the owning dialog to handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MatchHistory;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.MatchHistory
{
  using Debug = UnityEngine.Debug;

  /// <summary>
  /// Popup to show deck layout when user click a item on MatchHistoryDialog
  /// </summary>
  public class MatchHistoryDetailPopup : MonoBehaviour
  {
    [SerializeField]
    private MatchHistoryResultPanel resultPanel = null;

    [SerializeField]
    private GridLayoutGroup gridLeft = null;
    [SerializeField]
    private GridLayoutGroup gridRight = null;

    [SerializeField]
    private HopeButton watchButton = null;
    [SerializeField]
    private HopeButton closeButton = null;

    [SerializeField]
    public HopeButton playerInfoButton = null;
    [SerializeField]
    public HopeButton playerClanInfoButton = null;

    [SerializeField]
    public HopeButton opponentInfoButton = null;
    [SerializeField]
    public HopeButton opponentClanInfoButton = null;

    [SerializeField]
    private RectTransform cardPanel = null;

    [SerializeField]
    private CardHolder cardHolderPrefab = null;

    /// <summary>
    /// Columns per deck grid; with gridRow it sets the layout used by CalculateGridLayout.
    /// </summary>
    private const int cardPerRow = 4;
    /// <summary>
    /// Rows needed for one deck, rounded up so a partly filled row still counts; for example 8
    /// cards give 2 rows and 10 cards give 3.
    /// </summary>
    private int gridRow;

    /// <summary>
    /// The match last passed to Show; the watch, profile and clan buttons all read it.
    /// </summary>
    private MatchResult matchResult;
    /// <summary>
    /// Card holders created once by InitCard and reused by every Show call; index i holds the i-th
    /// card of the deck.
    /// </summary>
    private List<CardHolder> playerCardDeck = new List<CardHolder>();
    private List<CardHolder> opponentCardDeck = new List<CardHolder>();

    /// <summary>
    /// Holder width divided by height, taken from the prefab.
    /// </summary>
    private float cardHolderRatio;
    private float cardPanelHeight;
    private float gridPanelWidth;

    private int presetCardAmount;

    /// <summary>
    /// Set only after the coroutine finishes, so the cell sizes are computed once per popup
    /// instance.
    /// </summary>
    private bool isCalculatedGridLayout;
    private bool isInitialize = false;
    #region Private methods
    public void Init()
    {
      // Makes repeated calls harmless; without this guard the buttons would be subscribed twice
      // and InitCard's assertion would fail.
      if (isInitialize)
        return;
      var config = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig;
      presetCardAmount = config.PresetCardAmount;
      gridRow = Mathf.CeilToInt((float)presetCardAmount / cardPerRow);
      closeButton.ButtonClicked += OnClickedCloseButton;
      watchButton.ButtonClicked += OnClickedWatchButton;
      playerInfoButton.ButtonClicked += OnClickedPlayerInfoButton;
      playerClanInfoButton.ButtonClicked += OnClickedPlayerClanInfoButton;
      opponentInfoButton.ButtonClicked += OnClickedOpponentInfoButton;
      opponentClanInfoButton.ButtonClicked += OnClickedOpponentClanInfoButton;
      // Must come after presetCardAmount is set, because that value is how many holders InitCard
      // builds per side.
      InitCard();
      isInitialize = true;
    }

    public void Show(MatchResult matchResult)
    {
      this.matchResult = matchResult;
      gameObject.SetActive(true);
      // Moves the popup to the end of its parent's children so it draws above its siblings.
      gameObject.transform.SetSiblingIndex(int.MaxValue);
      resultPanel.Setup(matchResult);
      // Indexes both card lists and both match arrays up to presetCardAmount, so each array must
      // hold at least that many cards.
      for (int i = 0; i < presetCardAmount; i++)
      {
        playerCardDeck[i].SetCard(matchResult.CardDataPlayer[i]);
        playerCardDeck[i].SetCardState(CardHolder.CardHolderStates.Normal);
        playerCardDeck[i].DisplayWeaponTypeIcon(true);
        playerCardDeck[i].HideCardDetail();

        opponentCardDeck[i].SetCard(matchResult.CardDataOpponent[i]);
        opponentCardDeck[i].SetCardState(CardHolder.CardHolderStates.Normal);
        opponentCardDeck[i].DisplayWeaponTypeIcon(true);
        opponentCardDeck[i].HideCardDetail();
      }
    }


    private void OnEnable()
    {
      // If the popup is disabled before the end of the frame, the coroutine stops and the flag
      // stays false, so the next enable tries again.
      if (!isCalculatedGridLayout)
      {
        StartCoroutine(WaitingGridLayout());
      }
    }

    /// <summary>
    /// After all UI are rendered, calculate grid size
    /// This is for match with actual ratio. If not just use hard code
    /// </summary>
    private IEnumerator WaitingGridLayout()
    {
      Debug.Assert(isCalculatedGridLayout == false, "This must do only once");
      // Waits until layout has run this frame so the rect sizes read below are real values and not
      // zero or prefab defaults.
      yield return new WaitForEndOfFrame();
      CalculateGridLayout();
      isCalculatedGridLayout = true;
    }

    private void CalculateGridLayout()
    {
      Debug.Assert(isCalculatedGridLayout == false, "This must do only once");
      cardPanelHeight = cardPanel.rect.height;
      gridPanelWidth = gridLeft.GetComponent<RectTransform>().rect.width;
      cardHolderRatio = cardHolderPrefab.GetCardHolderSizeRatio();

      Debug.Assert(gridRow > 0, "Grid row incorrect value");

      // Card width when the rows exactly fill the panel height, using width equals height times
      // the ratio.
      float fitHeightWidth = (cardPanelHeight / gridRow) * cardHolderRatio;

      Vector2 cardSize;
      // Chooses whichever dimension limits the cells. For example, height 400, 2 rows and ratio
      // 0.75 give a width of 150. Four columns then need 600. If the grid is only 500 wide, the
      // width becomes 125 and the height becomes 125 / 0.75 ≈ 166.7; otherwise the cells are 150
      // by 200.
      if (fitHeightWidth * cardPerRow > gridPanelWidth)
      {
        float width = gridPanelWidth / cardPerRow;
        float height = width / cardHolderRatio;
        cardSize = new Vector2(width, height);
      }
      else
      {
        float height = cardPanelHeight / gridRow;
        cardSize = new Vector2(fitHeightWidth, height);
      }
      // Both grids get the same cell size, so the two decks line up.
      gridLeft.cellSize = cardSize;
      gridRight.cellSize = cardSize;
    }

    private void InitCard()
    {
      Debug.Assert(playerCardDeck.Count == 0 && opponentCardDeck.Count == 0, "Cards already init");

      for (int i = 0; i < presetCardAmount; ++i)
      {
        CardHolder card = Instantiate(cardHolderPrefab);
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position, so the grid can place the holder.
        card.transform.SetParent(gridLeft.transform, false);
        playerCardDeck.Add(card);
      }

      for (int i = 0; i < presetCardAmount; ++i)
      {
        CardHolder card = Instantiate(cardHolderPrefab);
        card.transform.SetParent(gridRight.transform, false);
        opponentCardDeck.Add(card);
      }
    }

    public event Action<MatchResult> WatchButtonClicked;
    private void OnClickedWatchButton()
    {
      // Null-conditional, so nothing happens if no listener is attached; MatchHistoryDialog
      // subscribes in its OnCreated.
      WatchButtonClicked?.Invoke(matchResult);
    }
    private void OnClickedCloseButton()
    {
      gameObject.SetActive(false);
    }

    public void OnClickedPlayerInfoButton()
    {
      PlayerProfileDialog profileDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<PlayerProfileDialog>();
      profileDialog.SetPlayer(matchResult.PlayerID);
      MonoSingleton<DialogManager>.Instance.ShowDialog(profileDialog);
    }

    public void OnClickedPlayerClanInfoButton()
    {
      // A player without a clan has a null or empty ID, so the button does nothing in that case.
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

    /// <summary>
    /// Removes the same six handlers that Init added.
    /// </summary>
    public void OnDestroy()
    {
      closeButton.ButtonClicked -= OnClickedCloseButton;
      watchButton.ButtonClicked -= OnClickedWatchButton;
      playerInfoButton.ButtonClicked -= OnClickedPlayerInfoButton;
      playerClanInfoButton.ButtonClicked -= OnClickedPlayerClanInfoButton;
      opponentInfoButton.ButtonClicked -= OnClickedOpponentInfoButton;
      opponentClanInfoButton.ButtonClicked -= OnClickedOpponentClanInfoButton;
    }
  }
}
