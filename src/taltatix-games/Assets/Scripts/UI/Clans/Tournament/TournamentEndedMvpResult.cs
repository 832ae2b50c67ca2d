/*
 * Shows the end-of-tournament MVP. Awake creates the clan badge and member frame inside
 * placeholders and wires the buttons, so Init can fill them from MVPInfo. Init also sends a
 * profile-stats request for the MVP. Its callback builds the avatar from the active equipment
 * preset and adds it to the render-to-texture renderer, over a background chosen from the
 * tournament's scene. Tapping the member frame opens the player's profile, and OK closes the
 * dialog.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Dialog;
using TaltaTix.Hope.Avatar;
using TaltaTix.Hope.UI.BackgroundsManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentEndedMvpResult : BaseDialog
    {
        [SerializeField] private TournamentEndedMVPRenderer avatarRenderer;
        [SerializeField] private PrefabPlaceholder clanBadgePlaceholder;
        [SerializeField] private PrefabPlaceholder clanMemberFramePlaceholder;
        [SerializeField] private Image rankIcon;
        [SerializeField] private Text battlePlayed;
        [SerializeField] private Text tournamentScore;
        [SerializeField] private Text winAmount;
        [SerializeField] private Text loseAmount;
        [SerializeField] private Text drawAmount;
        [SerializeField] private HopeButton okButton;

        private Hope.Clans.Tournament.MVPInfo mvpInfo;
        private Hope.Clans.Tournament.TournamentDataLiveOps tournamentData;
        private ClanBadge clanBadge;
        private ClanMemberFrame clanMemberFrame;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        /// <summary>
        /// Uses clanBadge and clanMemberFrame, which Awake creates. Counts are formatted with N0,
        /// so 12345 shows as 12,345 in an English culture.
        /// </summary>
        public void Init(Hope.Clans.Tournament.TournamentDataLiveOps tournamentData, Hope.Clans.Tournament.MVPInfo mvpInfo)
        {
            this.mvpInfo = mvpInfo;
            this.tournamentData = tournamentData;

            LoadMvpAvatar();
            clanBadge.SetData(mvpInfo.ClanBadge);
            clanMemberFrame.Setup(mvpInfo.PlayerName, mvpInfo.PlayerLevel);
            clanMemberFrame.SetDescription(mvpInfo.ClanName);
            // temporarily use pvp rating 
            rankIcon.sprite = Singleton<TaltaTix.UserAuthentication.GameAuthentication<Hope.UserAuthentication.PlayerData, Hope.UserAuthentication.GameData>>.Instance.GameData.GetPVPRankByRating(mvpInfo.PVPRating).GetRankSprite();
            battlePlayed.text = mvpInfo.GetBattlePlayed().ToString("N0");
            tournamentScore.text = mvpInfo.TournamentScore.ToString("N0");
            winAmount.text = mvpInfo.GetBattleData()[Hope.Battle.BattleWinState.Win].ToString("N0");
            loseAmount.text = mvpInfo.GetBattleData()[Hope.Battle.BattleWinState.Lose].ToString("N0");
            drawAmount.text = mvpInfo.GetBattleData()[Hope.Battle.BattleWinState.Draw].ToString("N0");
        }

        /// <summary>
        /// Fills the placeholders and wires the buttons so the components are ready before Init
        /// writes data into them.
        /// </summary>
        private void Awake()
        {
            clanMemberFrame = clanMemberFramePlaceholder.Instantiate<Common.ClanMemberFrame>();
            // Stretches the frame to fill its placeholder's rect. The badge gets the same
            // treatment below.
            clanMemberFrame.GetComponent<RectTransform>().SetStretchToParent();

            clanBadge = clanBadgePlaceholder.Instantiate<ClanBadge>();
            clanBadge.GetComponent<RectTransform>().SetStretchToParent();

            avatarRenderer.gameObject.SetActive(true);

            clanMemberFrame.ButtonClicked += OnClickMemberFrame;
            okButton.ButtonClicked += OnClickOkButton;
        }

        private void OnClickOkButton()
        {
            Close();
        }

        /// <summary>
        /// Asynchronous: the avatar only appears after the backend replies. On failure, an error
        /// dialog is shown and neither the avatar nor the background is set.
        /// </summary>
        private void LoadMvpAvatar()
        {
            string playerId = mvpInfo.PlayerID;
            SocialManagement.Requests.GetProfileStats request = new SocialManagement.Requests.GetProfileStats(new SocialManagement.Requests.GetProfileStats.Params
            {
                PlayerID = playerId
            }, result =>
            {
                if (!result.IsSuccess)
                {
                    HopeDialogHelper.ShowResponseError(result);
                    return;
                }

                // Cast with as, so model data of any other type leaves statsResult null.
                SocialManagement.Requests.GetProfileStatsResult statsResult = ((ResponseSuccess)result).ModelData as SocialManagement.Requests.GetProfileStatsResult;

                // The equipment list is chosen by the user's ActivePreset index and copied into an
                // array for the new avatar.
                AvatarController mvpAvatar = AvatarManager.Instance.Create(
                    statsResult.User.Gender,
                    statsResult.GetEquipmentsLists()[statsResult.User.ActivePreset].ToArray(),
                    AvatarOptions.Default);

                // The renderer is initialised before the background and model are added to it.
                avatarRenderer.Init();
                // The background entry is looked up by the tournament scene's name, and its
                // main-menu asset path is loaded as the sprite.
                string backgroundPath = UIBackgroundsManager.Instance.GetBackgroundByName(tournamentData.Scene.ToString()).MainMenuAssetPath;
                avatarRenderer.SetupBackground(ResourceManager.Instance.LoadAsset<Sprite>(backgroundPath));
                avatarRenderer.AddTargetModel(mvpAvatar.gameObject);
            });

            BackendService.Instance.SendRequest(request);
        }

        /// <summary>
        /// Opens the profile of the MVP player, whichever frame event raised the call.
        /// </summary>
        private void OnClickMemberFrame(Common.ClanMemberFrame obj)
        {
            PlayerProfileDialog dialog = DialogManager.Instance.Factory.Create<PlayerProfileDialog>();
            dialog.SetPlayer(mvpInfo.PlayerID);
            DialogManager.Instance.ShowDialog(dialog);
        }
    }
}
