/*
 * Shows one donor in the donation claim list: name, role, level, and how many cards that donor
 * gave toward the local player's current request. Init stores the donor and fills every text. The
 * count is read from the local player's own clan member record, not from the donor's record.
 * OnArrowButtonClicked opens the donor's profile dialog.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.Pooling;
using TaltaTix.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Donation
{
    public class CardDonorElement : PoolObject
    {
        [Header("Text objects")]
        [SerializeField]
        [NotNull]
        private Text playerNameText;
        [SerializeField]
        [NotNull]
        private Text playerRoleText;
        [SerializeField]
        [NotNull]
        private Text levelText;
        [SerializeField]
        [NotNull]
        private Text levelNumberText;
        [SerializeField]
        [NotNull]
        private Text donateText;
        [SerializeField]
        [NotNull]
        private Text donateAmountText;

        /// <summary>
        /// Set by Init; both the donated count and the profile dialog use its player ID.
        /// </summary>
        private ClanMember donor;

        public void Init(ClanMember donor)
        {
            this.donor = donor;

            SetPlayerNameText(donor.Data.PlayerName);
            SetPlayerRoleText(ClanLocalizationLookupHelper.GetRoleLocalization(donor.Role));
            SetLevelText("common/misc/level".Get());
            SetLevelNumberText(donor.Data.PlayerLevel);
            SetDonateText("clans/common/donation-received".Get());
            SetDonateAmountText(GetDonateAmount());
        }

        private void OnArrowButtonClicked()
        {
            // The dialog is created from the factory, pointed at the donor, and then shown.
            var playerProfileDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<PlayerProfileDialog>();
            playerProfileDialog.SetPlayer(donor.Data.PlayerID);
            MonoSingleton<DialogManager>.Instance.ShowDialog(playerProfileDialog);
        }

        /// <summary>
        /// Finds the local player in the clan by ID and asks that player's request how many cards
        /// came from this donor. The assertion flags a local player who is missing from the clan.
        /// </summary>
        private int GetDonateAmount()
        {
            var currentPlayerClanMember = ClanSystem.Instance.PlayerClan.GetMemberByID(CurrentPlayer.Profile.PlayerId);
            Debug.Assert(currentPlayerClanMember != null,
                "Something is wrong with current user, clan member data");

            return currentPlayerClanMember.Data.DonationRequest.GetReceivedCardAmount(donor.Data.PlayerID);
        }

        private void SetPlayerNameText(string text)
        {
            playerNameText.text = text;
        }

        private void SetPlayerRoleText(string text)
        {
            playerRoleText.text = text;
        }

        private void SetLevelText(string text)
        {
            levelText.text = text;
        }

        private void SetLevelNumberText(int level)
        {
            levelNumberText.text = level.ToString();
        }

        private void SetDonateText(string text)
        {
            donateText.text = text;
        }

        private void SetDonateAmountText(int amount)
        {
            donateAmountText.text = amount.ToString();
        }
    }
}
