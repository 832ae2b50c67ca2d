/*
 * Shows one clan member's card donation request as a pooled UI row: the requester's name and role,
 * the requested card, how many of that card the local player owns, and progress toward the
 * requested amount. Init fills every field from the member and the card. After that,
 * UpdateDonationProgress refreshes the progress and raises RequestCompleted once the request
 * reports complete. While the requester cannot yet claim, Update checks the remaining time about
 * once a second and raises RequestExpired when it reaches zero. Subclasses extend Init and
 * CleanUp, and owners listen to the two events.
 */
using System;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Pooling;
using TaltaTix.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Donation
{
    public class BaseDonationRequestElement : PoolObject
    {
        protected const float updateFrequentLimit = 1f;
        private const float progressionAnimationTime = 0.5f;

        /// <summary>
        /// SetPlayerInfo puts a '#' before this value, so it is stored without one.
        /// </summary>
        [SerializeField]
        private string clanMemberRoleColorCode;

        [SerializeField]
        private DonationMainButton mainButton;

        [SerializeField]
        private TAProgressBar progressBar;

        [Header("Text Object")]
        [SerializeField]
        [NotNull]
        private Text playerNameText;
        [SerializeField]
        [NotNull]
        private Text playerRoleText;
        [SerializeField]
        [NotNull]
        private Text cardNameText;
        [SerializeField]
        [NotNull]
        private Text cardOwnedAmountText;
        [SerializeField]
        [NotNull]
        private Text cardReceivedAmountText;
        [SerializeField]
        [NotNull]
        private Text expiringTimeText;
        [SerializeField]
        [NotNull]
        private PrefabPlaceholder prefabPlaceholder;

        /// <summary>
        /// Seconds counted since the last timer refresh; Update sets it back to 0 on each refresh.
        /// </summary>
        private float timeToUpdate;
        /// <summary>
        /// Cleared on completion or expiry, so the countdown stops and RequestExpired cannot be
        /// raised after the request has ended.
        /// </summary>
        private bool shouldUpdateTimer;

        private GameDataCard requestedGameDataCard;
        private CardHolder cardHolder;

        public event Action<BaseDonationRequestElement> RequestExpired;
        public event Action<BaseDonationRequestElement> RequestCompleted;

        public ClanMember Requester { get; private set; }
        
        /// <summary>
        /// Requester is set first because the progress bar and the received text read the requested
        /// total through it. The countdown runs only while the requester cannot claim yet.
        /// </summary>
        public virtual void Init(ClanMember clanMember, GameDataCard gameDataCard, int cardReceivedAmount)
        {
            Requester = clanMember;
            requestedGameDataCard = gameDataCard;

            shouldUpdateTimer = !Requester.CanClaimCardRequest();

            InitCardDisplay(gameDataCard);
            // isInit sets the bar's range before it animates toward the received amount.
            SetProgressBarValue(cardReceivedAmount, true);
            SetPlayerInfo(clanMember);
            SetCardOwnedAmountText(gameDataCard.ID);
            SetCardReceivedAmountText(cardReceivedAmount);
            SetCardNameText(gameDataCard.CardName);
            mainButton.Init(this);
        }
        
        /// <summary>
        /// Takes the new total received, not an increment. Completion is judged from the
        /// requester's data, not from receiveAmount, so the passed value only changes what is
        /// displayed.
        /// </summary>
        public virtual void UpdateDonationProgress(int receiveAmount)
        {
            SetProgressBarValue(receiveAmount);
            SetCardReceivedAmountText(receiveAmount);

            if (Requester.Data.DonationRequest.IsCardRequestComplete() == true)
            {
                shouldUpdateTimer = false;
                HideExpiringTimerText(true);
                RequestCompleted?.Invoke(this);
            }
        }

        /// <summary>
        /// Refreshes only the owned count, which depends on the local player's inventory rather
        /// than on the requester.
        /// </summary>
        public void UpdateLocalPlayerInfo()
        {
            SetCardOwnedAmountText(Requester.Data.DonationRequest.GameDataCardID);
        }

        public virtual void Hide(bool hide)
        {
            gameObject.SetActive(!hide);
        }

        public virtual void CleanUp() { }

        /// <summary>
        /// Each call instantiates a new CardHolder through the placeholder and shows the card with
        /// its details hidden.
        /// </summary>
        protected void InitCardDisplay(GameDataCard gameDataCard)
        {
            cardHolder = prefabPlaceholder.Instantiate<CardHolder>();
            cardHolder.SetCard(gameDataCard);
            cardHolder.HideCardDetail();
        }

        protected void SetCardNameText(string text)
        {
            // The rarity color code is used as it is, with no '#' added, unlike the role color.
            cardNameText.text = string.Format("<color={0}>{1}</color>",
                requestedGameDataCard.Rarity.GetColorCode(), text);
        }

        protected void SetPlayerInfo(ClanMember clanMember)
        {
            playerNameText.text  = clanMember.Data.PlayerName;
            playerRoleText.text  = string.Format("<color=#{0}>{1}</color>",
                clanMemberRoleColorCode, ClanLocalizationLookupHelper.GetRoleLocalization(clanMember.Role));
        }

        protected void SetCardOwnedAmountText(string gameDataCardID)
        {
            var playerCard = PlayerManagement.CurrentPlayer.CardManager.Inventory.GetCard(gameDataCardID);
            // A card that is not in the inventory counts as 0 owned.
            var amount =  (playerCard != null ? playerCard.Amount : 0);

            cardOwnedAmountText.text = string.Format("{0} {1}", "clans/base-donation-request-element/card-owned-prefix".Get(), amount);
        }

        protected void SetCardReceivedAmountText(int amount)
        {
            // Example: 3 received toward a 10-card request shows the prefix followed by 3/10.
            cardReceivedAmountText.text = string.Format("{0} {1}/{2}",
                "clans/base-donation-request-element/card-received-prefix".Get(),
                amount,
                Requester.Data.DonationRequest.CardRequestAmount);
        }

        protected void SetProgressBarValue(int amount, bool isInit = false)
        {
            if (isInit == true)
            {
                // On init the bar is given the amount together with 0 and the requested total.
                // Every call then animates from the bar's current value to amount over half a
                // second.
                progressBar.Init(amount, 0, Requester.Data.DonationRequest.CardRequestAmount);
            }
            progressBar.SetValueWithAnimation(progressBar.value, amount, progressionAnimationTime);
        }

        protected virtual void SetTimerText(TimeSpan expireTime)
        {
            expiringTimeText.text = string.Format("{0} {1}", 
                "clans/base-donation-request-element/expire-time-prefix".Get(),
                expireTime.Format(TimeFormat.Component.Hour, TimeFormat.Component.Second));
        }

        protected void HideExpiringTimerText(bool hide)
        {
            expiringTimeText.gameObject.SetActive(!hide);
        }

        /// <summary>
        /// Adds up frame time until a full second has passed, then refreshes the text. Example: at
        /// 60 frames per second, timeToUpdate passes 1 after about 60 frames, the else branch runs,
        /// and counting starts again from 0. If the remaining time is not positive, the text shows
        /// zero, the timer stops and RequestExpired is raised once.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            
            if (shouldUpdateTimer == true)
            {
                if (updateFrequentLimit - timeToUpdate > 0)
                {
                    timeToUpdate += Time.deltaTime;
                }
                else
                {
                    timeToUpdate = 0;

                    if (Requester.GetRemainingTime().TotalSeconds > 0)
                    {
                        SetTimerText(Requester.GetRemainingTime());
                    }
                    else
                    {
                        SetTimerText(TimeSpan.Zero);
                        shouldUpdateTimer = false;
                        RequestExpired?.Invoke(this);
                    }
                }
            }
        }
    }
}
