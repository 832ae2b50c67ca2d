/*
 * Fills the opponent's half of a match summary with their name, rounds taken and clan details, or
 * a localized no-clan text with an empty role and the default badge when the opponent has no clan
 * name.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.MatchHistory;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.MatchHistory
{
  public class MatchHistoryOpponentInfo : BaseMatchHistoryInfo
  {
    #region Public methods
    
    public override void Init(MatchResult matchResult)
    {
      base.Init(matchResult);
      userName.text = matchResult.OpponentName;
      SetScoreText();
      // The clan role and badge are read only when a clan name is present; otherwise the no-clan
      // values are shown.
      if (!string.IsNullOrEmpty(matchResult.OpponentClanName))
      {
        clanName.text = matchResult.OpponentClanName;
        clanRole.text = ClanLocalizationLookupHelper.GetRoleLocalization((Role)matchResult.OpponentClanRole.Value);
        clanBadge.SetData(matchResult.OpponentClanBadgeData);
      }
      else
      {
        clanName.text = "replay/result/no-clan-text".Get();
        clanRole.text = string.Empty;
        clanBadge.SetDefaultBadge();
      }
    }

    #endregion

    #region Private methods
    /// <summary>
    /// Round results are recorded from the player's side, so the opponent gets a point for each
    /// round the player lost or drew; for example Win, Lose, Draw gives the opponent 2.
    /// </summary>
    private void SetScoreText()
    {
      int win = 0; //win + draw
      foreach (BattleWinState roundResult in matchResult.RoundResults.Values)
      {
        if (roundResult == BattleWinState.Lose || roundResult == BattleWinState.Draw)
        {
          win++;
        }
      }
      winCount.text = win.ToString();
    }

    #endregion
  }
}
