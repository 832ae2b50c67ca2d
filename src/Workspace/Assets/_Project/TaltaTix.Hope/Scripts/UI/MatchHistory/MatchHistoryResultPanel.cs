/*
 * Sets up both player panels for one match and shows an overall win, loss or draw from the
 * player's side, decided by the net round score.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MatchHistory;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.MatchHistory
{
  public class MatchHistoryResultPanel : MonoBehaviour
  {
    [SerializeField]
    private MatchHistoryPlayerInfo playerInfo = null;
    [SerializeField]
    private MatchHistoryOpponentInfo opponentInfo = null;
    [SerializeField]
    private BattleWinStateHolder battleWinStateHolder = null;

    private MatchResult matchResult;

    #region Public methods

    public void Setup(MatchResult matchResult)
    {
      this.matchResult = matchResult;
      playerInfo.Init(matchResult);
      opponentInfo.Init(matchResult);
      SetupMatchResult();
    }

    #endregion

    #region Private methods
    /// <summary>
    /// Adds one for each win and subtracts one for each loss; draws and other states count zero.
    /// For example Win, Win, Lose gives +1 and shows Win. Win, Lose, Draw gives 0 and shows Draw,
    /// as does an empty round list.
    /// </summary>
    private void SetupMatchResult()
    {
      int win = 0;
      foreach (BattleWinState roundResult in matchResult.RoundResults.Values)
      {
        switch (roundResult)
        {
          case BattleWinState.Win:
            win++;
            break;
          case BattleWinState.Lose:
            win--;
            break;
          default:
            break;
        }
      }
      if (win > 0)
        battleWinStateHolder.Setup(BattleWinState.Win);
      else if (win < 0)
        battleWinStateHolder.Setup(BattleWinState.Lose);
      else
        battleWinStateHolder.Setup(BattleWinState.Draw);
    }
    #endregion
  }
}
