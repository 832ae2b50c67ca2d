/*
 * Adds a reward label and the card's donation reward amount to the request row. It keeps progress
 * current by listening to the requester's data updates.
 */
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Pooling;
using TaltaTix.UI;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Donation
{
    public class ClanMemberDonationRequestElement : BaseDonationRequestElement
    {
        [SerializeField]
        private Text rewardText;
        [SerializeField]
        private Text rewardAmountText;

        /// <summary>
        /// The base Init runs first so that Requester is set before the subscription is made;
        /// CleanUp removes that subscription.
        /// </summary>
        public override void Init(ClanMember clanMember, GameDataCard gameDataCard, int cardReceivedAmount)
        {
            base.Init(clanMember, gameDataCard, cardReceivedAmount);
            
            SetRewardText("common/misc/rewards-first-letter-upper-case".Get());
            SetRewardAmountText(gameDataCard.GetDonationRewardAmount());
            Requester.ClanMemberDataUpdated += OnClanMemberDataUpdated;
        }

        public override void CleanUp()
        {
            base.CleanUp();

            if (Requester != null)
            {
                Requester.ClanMemberDataUpdated -= OnClanMemberDataUpdated;
            }
        }

        /// <summary>
        /// Passes the requester's total received, so a data update can also raise RequestCompleted.
        /// </summary>
        private void OnClanMemberDataUpdated()
        {
            UpdateDonationProgress(Requester.Data.DonationRequest.GetTotalCardReceivedAmount());
        }

        private void SetRewardText(string text)
        {
            rewardText.text = text;
        }

        private void SetRewardAmountText(int amount)
        {
            rewardAmountText.text = amount.ToString();
        }
    }
}
