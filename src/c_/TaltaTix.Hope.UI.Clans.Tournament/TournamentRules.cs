/*
 * Fills the rules tab with three topics in a fixed order: eligibility, special modes and scoring.
 * Each topic is instantiated under the content panel, so their order on screen follows the call
 * order in Init, and each gets its sub-lines before UpdateContentSize is called. The sub-lines
 * come from the game configuration and from the live-ops tournament data read from the dialog.
 */
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.MainGameplay.Tournament;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
	public class TournamentRules : BaseTournamentContent
	{
		[SerializeField, NotNull] TournamentTopicItem topicObjectPrefab;
		[SerializeField, NotNull] RectTransform contentPanel;
		[SerializeField, NotNull] CanvasGroup contentCanvas;

		TournamentDataLiveOps tournamentData;
		public override TournamentTabType GetTabType() => TournamentTabType.Rules;

		public override void Init(TournamentDialog detailDialog)
		{
			base.Init(detailDialog);
			SetContentLayoutAlpha(1);

			// Must be set before the Add methods run, since the special-mode and scoring topics
			// read its ID arrays.
			tournamentData = detailDialog.TournamentData;
			AddEligibilityAndCriteriaContent();
			AddSpecialModeContent();
			AddScoringContent();
		}

		void SetContentLayoutAlpha(float value)
		{
			contentCanvas.alpha = value;
		}

		void AddEligibilityAndCriteriaContent()
		{
			string title = LocalizationKeyExtension.Get("tournament/rules/eligibility-and-criteria-title");
			string content = LocalizationKeyExtension.Get("tournament/rules/eligibility-and-criteria-message");

			var eligibilityTopic = CreateTopic(title, content, true);
			// The minimum member count comes from the game config and fills the localized format's
			// single slot.
			string memberRequirement = string.Format(LocalizationKeyExtension.Get("tournament/rules/eligibility-and-criteria/minimum-clan-member"), GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.TournamentClanMemberRequirement);
			eligibilityTopic.AddSubContent(memberRequirement, false);
			eligibilityTopic.UpdateContentSize();
		}

		void AddSpecialModeContent()
		{
			string title = LocalizationKeyExtension.Get("tournament/rules/special-mode-title");
			string content = LocalizationKeyExtension.Get("tournament/rules/special-mode-message");

			// The sub-content flag is true only when the tournament has at least one special mode.
			var specialRuleTopic = CreateTopic(title, content, tournamentData.SpecialModesID.Length > 0);

			foreach (var specialModeLiveOpsID in tournamentData.SpecialModesID)
			{
				var specialMode = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetTournamentSpecialModeLiveOpsByID(specialModeLiveOpsID);
				string desc = specialMode.GetDescription();
				specialRuleTopic.AddSubContent(desc, false);
			}		
			specialRuleTopic.UpdateContentSize();
		}

		void AddScoringContent()
		{		
			string scoringTitle = LocalizationKeyExtension.Get("tournament/rules/scoring-title");
			string content = LocalizationKeyExtension.Get("tournament/rules/scoring-message");
			var rankID = PlayerManagement.CurrentPlayer.Profile.PVPRating;
			// The player's rank is found from their PVP rating and is used below to filter
			// win-battle rules.
			var rank = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetPVPRankByRating(rankID);
			var ruleTopic = CreateTopic(scoringTitle, content, tournamentData.RulesID.Length > 0);
			foreach(var ruleId in tournamentData.RulesID)
			{
				var highlight = false;
				var rule = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetTournamentRuleLiveOpsByID(ruleId);
				var actualRule = rule.GetGameData();
				if (actualRule.RuleType == ScoringRuleType.WinBattle)
				{
					// A win-battle rule appears only if its first parameter equals the text of the
					// player's rank scene, and such a rule is highlighted; every other rule type
					// is listed without highlight.
					if (rule.Param1 != rank.Scene.ToString())
						continue;
					highlight = true;
				}
				string ruleDescription = rule.GetDescription();
				Debug.Assert(!string.IsNullOrEmpty(ruleDescription), "Tournament Rules description should not be null.");
				ruleTopic.AddSubContent(ruleDescription, highlight);
			}
			ruleTopic.UpdateContentSize();
		}

		TournamentTopicItem CreateTopic(string title, string content, bool hasSubContent = false)
		{
			var infoTopic = Instantiate(topicObjectPrefab, contentPanel);
			infoTopic.Setup(title, content, hasSubContent);
			return infoTopic;
		}
	}
}
