/*
 * Fills the player's half of a match summary with their name, rounds taken and clan details, or a
 * localized no-clan text with an empty role and the default badge when the player has no clan
 * name.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.MatchHistory;
using TaltaTix.Hope.UI.Clans;
using UnityEngine;

namespace TaltaTix.Hope.UI.MatchHistory
{
  public class MatchHistoryPlayerInfo : BaseMatchHistoryInfo
  {
    #region Public methods

    public override void Init(MatchResult matchResult)
    {
      base.Init(matchResult);
      userName.text = matchResult.PlayerName;
      SetScoreText();

      if (!string.IsNullOrEmpty(matchResult.PlayerClanName))
      {
        clanName.text = matchResult.PlayerClanName;
        clanRole.text = ClanLocalizationLookupHelper.GetRoleLocalization((Role)matchResult.PlayerClanRole.Value);
        clanBadge.SetData(matchResult.PlayerClanBadgeData);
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
    /// Counts the rounds the player won or drew. For example Win, Lose, Draw gives 2, the same
    /// total the opponent's side shows for those rounds.
    /// </summary>
    private void SetScoreText()
    {
      int win = 0;
      foreach (BattleWinState roundResult in matchResult.RoundResults.Values)
      {
        if (roundResult == BattleWinState.Win || roundResult == BattleWinState.Draw)
        {
          win++;
        }
      }
      winCount.text = win.ToString();
    }

    #endregion
  }
}
