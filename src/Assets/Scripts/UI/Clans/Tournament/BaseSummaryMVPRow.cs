/*
 * Fills a tournament summary row with one clan MVP's player frame, clan badge, PvP rank icon,
 * battle count and tournament score. Clicking the member frame opens that player's profile dialog,
 * and clicking the badge opens the clan dialog. Both click handlers read the MVPInfo stored by
 * Setup, so Setup must run before the row can respond to clicks. Clicks are ignored while the clan
 * tournament manager reports a reward-checking flow.
 */
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.PlayerProfile;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities;
using TaltaTix.Dialog;
using TaltaTix.UserAuthentication;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class BaseSummaryMVPRow : BaseRoundRow
    {
        [SerializeField]
        protected ClanBadge clanBadge;
        [SerializeField]
        protected ClanMemberFrame clanMemberFrame;
        [SerializeField]
        protected Image rankIcon;
        [SerializeField]
        protected Text tournamentScore;
        [SerializeField]
        protected Text battlePlayed;

        private MVPInfo mvpInfo;

        /// <summary>
        /// Subscribes once per component lifetime, so clicks reach the handlers no matter how many
        /// times Setup is called later.
        /// </summary>
        private void Awake()
        {
            clanMemberFrame.ButtonClicked += OnClickMemberFrame;
            clanBadge.ButtonClicked += OnClickClanBadge;
        }

        public virtual void Setup(MVPInfo mvpInfo)
        {
            // Kept so the click handlers can look up the clan and player IDs later.
            this.mvpInfo = mvpInfo;
            clanMemberFrame.Setup(mvpInfo.PlayerName, mvpInfo.PlayerLevel);
            clanMemberFrame.SetDescription(mvpInfo.ClanName);
            clanBadge.SetData(mvpInfo.ClanBadge);
            // The rank icon comes from the MVP's PvP rating, mapped to a rank through the shared
            // game data and then to that rank's sprite.
            rankIcon.sprite = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPVPRankByRating(mvpInfo.PVPRating).GetRankSprite();
            // "N0" adds group separators and drops decimals, so 12345 shows as "12,345" in an
            // English culture.
            battlePlayed.text = mvpInfo.GetBattlePlayed().ToString("N0");
            tournamentScore.text = mvpInfo.TournamentScore.ToString("N0");
        }

        private void OnClickClanBadge()
        {
            // Opening dialogs is blocked while the reward-checking flow is running.
            if (ClanSystem.Instance.PlayerClan.TournamentManager.RewardCheckingFlow == true) return;
            ClanDialog.Show(mvpInfo.ClanID);
        }

        private void OnClickMemberFrame(ClanMemberFrame item)
        {
            if (ClanSystem.Instance.PlayerClan.TournamentManager.RewardCheckingFlow == true) return;
            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<PlayerProfileDialog>();
            dialog.SetPlayer(mvpInfo.PlayerID);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }
    }
}
