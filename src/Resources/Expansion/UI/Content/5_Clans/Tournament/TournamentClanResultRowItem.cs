/*
 * Tournament result row for one clan. It shows name, badge, win/draw/lose totals and the total
 * score. Clicking the badge opens the clan dialog, except while the player's clan tournament
 * manager is in its reward-checking flow. Unlike the leaderboard row, Init applies no rank
 * styling.
 */
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.Common;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
	public class TournamentClanResultRowItem : BaseRankRowItem
	{
		[SerializeField, NotNull] private Text clanNameText = null;
		[SerializeField, NotNull] private Text tournamentScoreText = null;
		[SerializeField, NotNull] private Text winText = null;
		[SerializeField, NotNull] private Text loseText = null;
		[SerializeField, NotNull] private Text drawText = null;
		[SerializeField] private PrefabPlaceholder clanBadgePlaceholder = null;

		private ClanBadge clanBadge;
		private TournamentLeaderboardItem itemData;

		public void Init(TournamentLeaderboardItem itemData)
		{
			this.itemData = itemData;

			clanNameText.text = itemData.ClanName;
			clanBadge.SetData(itemData.ClanBadge);
			winText.text = itemData.TotalWin.ToString();
			drawText.text = itemData.TotalDraw.ToString();
			loseText.text = itemData.TotalLose.ToString();

			// A null TotalScore shows as "0"; "N0" adds grouping, e.g. 12500 becomes "12,500"
			// under en-US.
			tournamentScoreText.text = (itemData.TotalScore ?? 0).ToString("N0");
		}

		private void Awake()
		{
			clanBadge = clanBadgePlaceholder.Instantiate<ClanBadge>();
			clanBadge.GetComponent<RectTransform>().SetStretchToParent();
			clanBadge.ButtonClicked += ShowClanInfo;
		}

		private void ShowClanInfo()
		{
			// While reward checking is active the badge click does nothing, so no clan dialog
			// opens on top of that flow.
			if (!Singleton<ClanSystem>.Instance.PlayerClan.TournamentManager.RewardCheckingFlow)
			{
				ClanDialog.Show(this.itemData.ClanID);
			}
		}
	}
}
