/*
 * Shows the player's card donation request: the requested card, the received-versus-requested
 * count, one pooled row per donor, and a countdown to the next-request timestamp. Init must run
 * first, because it resolves the player's clan member, which every later step reads. The donor
 * rows are measured on first activation. After that, the public per-index hooks
 * CreateCardDonorElement and CleanUpCardDonorElement rent and return each row's content. donorIDs
 * maps a row index to a donor ID, and donorElements holds the pooled object for each live row.
 * Pressing OK closes the dialog and runs the callback given to Init.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.UI.Clans.Donation;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Localization;
using TaltaTix.Pooling;
using TaltaTix.UI.CardManagement;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Donation
{
    public partial class DonationClaimDialog : BaseDialog
    {
        [SerializeField] private float receivedCardAspectRatio;
        [SerializeField] private float donorElementHeight;
        [SerializeField] private CardDonorElement cardDonorElementPrefab = null;
        [SerializeField] private RectTransform container = null;
        [SerializeField] private HopeButton okButton = null;
        [SerializeField] private PoolOptions poolOptions;
        [SerializeField] private CardDonorElementRenderController donorElementRenderController = null;
        [SerializeField] private PrefabPlaceholder prefabPlaceholder;

        [Header("Text Objects")]
        [SerializeField] private Text receivedAmountText = null;
        [SerializeField] private Text nextRequestText = null;
        [SerializeField] private Text waitingTimerText = null;
        [SerializeField] private Text okButtonText = null;

        /// <summary>
        /// Seconds between countdown refreshes in Update, so the timer text is rebuilt once a
        /// second rather than every frame.
        /// </summary>
        private const float updateFrequentLimit = 1;
        /// <summary>
        /// Pool key shared with Awake's CreatePoolIfNotExists, so every instance of this dialog
        /// rents donor rows from the same pool.
        /// </summary>
        private const string poolName = "CardDonorElements";

        private Action closeCallback;
        /// <summary>
        /// Counts down from updateFrequentLimit; Init sets it to 1, so the first countdown refresh
        /// comes about one second after Init.
        /// </summary>
        private float timeToNextUpdate = 0;

        private bool shouldUpdateTimer;
        /// <summary>
        /// Keyed by row index so a row's pooled object can be returned when that row is cleaned up;
        /// OnDestroy returns whatever is still here.
        /// </summary>
        private Dictionary<int, PoolObject> donorElements = new Dictionary<int, PoolObject>();
        private ClanMember playerClanMember;
        private Clan clan;
        private bool isInitializedLayout;
        private CardHolder cardHolder;
        /// <summary>
        /// Filled in the order of ReceivedCards, so index i here is the donor shown in row i.
        /// </summary>
        private List<string> donorIDs = new List<string>();

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        /// <summary>
        /// requestedCardID is not read; SetCardHolder takes the card from the player's own donation
        /// request data.
        /// </summary>
        public void Init(string requestedCardID, Action closeCallback)
        {
            this.closeCallback = closeCallback;
            // Assumes the player is in a clan, since PlayerClan is dereferenced at once.
            clan = Singleton<ClanSystem>.Instance.PlayerClan;
            playerClanMember = clan.GetMemberByID(PlayerManagement.CurrentPlayer.Profile.PlayerId);
            Debug.Assert(playerClanMember != null, "PlayerClanMemberData cannot be null");

            SetCardHolder();
            SetReceivedAmountText(playerClanMember.Data.DonationRequest.GetTotalCardReceivedAmount());

            timeToNextUpdate = updateFrequentLimit;

            // The timer runs only while the next-request timestamp is still after server time;
            // e.g. a timestamp five minutes ahead of server time gives a positive span, so the
            // countdown runs and the next-request text is shown.
            shouldUpdateTimer = playerClanMember.Data.RequestCardTimeStamp - TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime) > TimeSpan.Zero;
            DisplayNextRequestText(shouldUpdateTimer);

            okButton.ButtonClicked += OnOkButtonClicked;
            okButtonText.text = Singleton<LocalizationManager>.Instance.GetLocalizedString("common/buttons/ok");

            // Makes OnActive build the donor rows on the next activation, after the clan member
            // has been resolved above.
            isInitializedLayout = false;
        }

        /// <summary>
        /// Rents a pooled row under container, binds it to the donor at donorIDs[index], and
        /// records it so CleanUpCardDonorElement can return it.
        /// </summary>
        public RectTransform CreateCardDonorElement(int index)
        {
            ClanMember clanMember =
                clan.GetMemberByID(donorIDs[index]);
            Debug.Assert(clanMember != null, "Card Donor cannot be null");

            CardDonorElement donorElement = MonoSingleton<PoolManager>.Instance.RentObject(poolName, container).GetComponent<CardDonorElement>();
            donorElement.name = clanMember.Data.PlayerName;
            donorElement.Init(clanMember);

            // Overwrites any earlier entry for the same index, so only the latest row for an index
            // is tracked.
            donorElements[index] = donorElement;
            return donorElement.GetComponent<RectTransform>();
        }

        /// <summary>
        /// The index must have a live row; the dictionary indexer throws for an index that was
        /// never created or was already removed.
        /// </summary>
        public void CleanUpCardDonorElement(int index)
        {
            PoolObject donorElement = donorElements[index];
            Debug.Assert(donorElement != null, "DonorElement cannot be null");

            MonoSingleton<PoolManager>.Instance.ReturnObject(donorElement);
            donorElements.Remove(index);
        }

        protected override void OnActive()
        {
            base.OnActive();

            // Guarded because SetupDonorElementLayout appends to donorIDs and to the render
            // controller; a second run would duplicate every donor row.
            if (!isInitializedLayout)
            {
                SetupDonorElementLayout();
                isInitializedLayout = true;
            }
        }

        private void OnOkButtonClicked()
        {
            CloseWithCallback(closeCallback);
        }

        private void SetupDonorElementLayout()
        {
            // One row per donor key, each of fixed height donorElementHeight; only the heights are
            // registered here, and row content is created later through CreateCardDonorElement.
            foreach (KeyValuePair<string, int> receivedCard in playerClanMember.Data.DonationRequest.ReceivedCards)
            {
                donorIDs.Add(receivedCard.Key);
                donorElementRenderController.AddRowInfo(donorElementHeight);
            }
            // Sizes and positions the content once every row height has been registered.
            donorElementRenderController.InitContentSizeAndPosition();
        }

        private void SetReceivedAmountText(int receviedAmount)
        {
            // e.g. 3 cards received out of 10 requested gives the localized label followed by
            // "3/10".
            receivedAmountText.text = string.Format("{0} {1}/{2}", "clans/common/donation-received".Get(), receviedAmount, playerClanMember.Data.DonationRequest.CardRequestAmount);
        }

        private void DisplayNextRequestText(bool display)
        {
            nextRequestText.gameObject.SetActive(display);
        }

        private void SetWaitingTimerText(TimeSpan remainingTime)
        {
            waitingTimerText.text = TimeFormat.Format(remainingTime, TimeFormat.Component.Hour, TimeFormat.Component.Second);
            if (!waitingTimerText.gameObject.activeInHierarchy)
            {
                waitingTimerText.gameObject.SetActive(true);
            }
        }

        private void SetCardHolder()
        {
            PlayerCard requestedCard =
                PlayerManagement.CurrentPlayer.CardManager.Inventory.GetCard(playerClanMember.Data.DonationRequest.GameDataCardID);

            Debug.Assert(requestedCard != null, "RequestedCard cannot be null");

            // The card holder is created inside the placeholder, and the fitter keeps it at
            // receivedCardAspectRatio while it fits inside its parent.
            cardHolder = prefabPlaceholder.Instantiate<CardHolder>();
            AspectRatioFitter aspectRatioFitter = cardHolder.gameObject.AddComponent<AspectRatioFitter>();
            aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            aspectRatioFitter.aspectRatio = receivedCardAspectRatio;
            cardHolder.SetCard(requestedCard, false);
            cardHolder.SetCardState(CardHolder.CardHolderStates.Normal);
        }

        private void Awake()
        {
            #region Unity inspectors
            Debug.Assert(cardDonorElementPrefab != null, "CardDonatorElementPrefab cannot be null");
            Debug.Assert(container != null, "Container cannot be null");
            Debug.Assert(receivedAmountText != null, "ReceivedAmountText cannot be null");
            Debug.Assert(nextRequestText != null, "NextRequestText cannot be null");
            Debug.Assert(waitingTimerText != null, "WaitingTimerText cannot be null");
            Debug.Assert(okButton != null, "OKButton cannot be null");
            Debug.Assert(okButtonText != null, "OKButtonText cannot be null");
            Debug.Assert(donorElementRenderController != null, "CardDonorElementRenderController cannot be null");
            Debug.Assert(prefabPlaceholder != null, "PrefabPlaceHolder cannot be null");

            #endregion

            // Creating the pool in Awake makes it exist before OnActive leads to the first
            // RentObject; an existing pool with this name is reused.
            MonoSingleton<PoolManager>.Instance.CreatePoolIfNotExists(poolName, cardDonorElementPrefab, poolOptions);
        }

        private void OnDestroy()
        {
            // Rows are returned only while a PoolManager instance still exists, so teardown does
            // not reach for a pool manager that is gone.
            if (donorElements != null && MonoSingleton<PoolManager>.HasInstance)
            {
                foreach (PoolObject item in donorElements.Values)
                {
                    if (item != null)
                    {
                        MonoSingleton<PoolManager>.Instance.ReturnObject(item);
                    }
                }
            }
        }

        private void Update()
        {
            if (shouldUpdateTimer)
            {
                timeToNextUpdate -= Time.deltaTime;
                if (timeToNextUpdate < 0)
                {
                    timeToNextUpdate = updateFrequentLimit;
                    // Once the remaining time reaches zero, the timer shows zero and stops
                    // updating.
                    if (playerClanMember.GetRemainingTime().TotalSeconds > 0)
                    {
                        SetWaitingTimerText(playerClanMember.GetRemainingTime());
                    }
                    else
                    {
                        SetWaitingTimerText(TimeSpan.Zero);
                        shouldUpdateTimer = false;
                    }
                }
            }
        }
    }
}
