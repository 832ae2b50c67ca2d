/*
 * Runs the clan dialog's card donation tab, which holds a daily donation counter, the local
 * player's own request element, and a scrolling list of other members' open requests. Init
 * connects the tab to dialog closing, to donation manager events and to the local member's data
 * updates. OnTabActivated then redraws the tab, but only after Init has run. The member list is
 * rebuilt from the clan whenever it may have changed: the render controller is cleared and one row
 * is registered per member. Rows are created and cleaned up by index through the two public
 * methods, which rent elements from a shared pool and track them by member. Closing the dialog
 * removes the subscriptions and returns live rows to the pool.
 */
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UI.Clans.Donation;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Pooling;
using TaltaTix.UI.Optimize;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using TaltaTix.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

public class CardDonationTab : BaseClanTab
{
    /// <summary>
    /// Name of the pool shared by every request row; Awake creates the pool only if it does not
    /// already exist.
    /// </summary>
    private const string poolName = "DonationRequestElements";

    /// <summary>
    /// Height given to each row registered with the render controller.
    /// </summary>
    [SerializeField]
    private float clanMemberElementHeight;

    /// <summary>
    /// Placed after a '#' around the donated count, so it is stored without one.
    /// </summary>
    [SerializeField]
    private string donationLimitColorCode;

    [SerializeField]
    [NotNull]
    private PlayerDonationRequestElement playerDonationRequestElement;
    [SerializeField]
    [NotNull]
    private ClanMemberDonationRequestElement clanMemberDonationRequestElementPrefab;

    [SerializeField]
    [NotNull]
    private RectTransform elementContainer;
    [SerializeField]
    [NotNull]
    private DonationRequestRenderController donationRequestRenderController;

    [Header("TextObject")]
    [SerializeField]
    [NotNull]
    private Text donationLimitText;

    [SerializeField]
    private PoolOptions poolOptions;

    /// <summary>
    /// Rows that currently exist, keyed by member. A member with no entry has no live row, and the
    /// event handlers skip that member.
    /// </summary>
    private Dictionary<ClanMember, ClanMemberDonationRequestElement>
        clanMemberRequestElementLookup = new Dictionary<ClanMember, ClanMemberDonationRequestElement>();
    /// <summary>
    /// Members in row order; the row indexes passed to the public methods index into this list.
    /// </summary>
    private List<ClanMember> clanMemberWithCardRequests = new List<ClanMember>();

    /// <summary>
    /// Must run before OnTabActivated does anything. The notification badge is shown when the local
    /// member can claim a request.
    /// </summary>
    public void Init(Clan clan, ClanDialogTabController clanDialogTabController)
    {
        this.clan = clan;
        this.clanDialogTabController = clanDialogTabController;
        this.clanDialogTabController.ClanDialog.DialogClosed += OnDialogClosed;
        playerDonationRequestElement.Init();
        SubscribeToDonationManagerEvents();
        clan.GetCurrentPlayerClanMember().ClanMemberDataUpdated += OnClanMemberDataUpdated;
        clanDialogTabController.DisplayCardDonationNotification(clan.GetCurrentPlayerClanMember().CanClaimCardRequest());
        isInitialized = true;
    }

    public override void OnTabActivated()
    {
        if (isInitialized == false)
        {
            return;
        }

        UpdateDisplay();
    }

    /// <summary>
    /// The member at this index must not already have a live row, because Dictionary.Add throws on
    /// a duplicate key. The element is set up from the member's current request and total received.
    /// Its completion and expiry events are then hooked so that either one rebuilds the list.
    /// </summary>
    public RectTransform CreateClanMemberDonationRequestElement(int index)
    {
        Debug.Assert(index >= 0 && index <= (clanMemberWithCardRequests.Count - 1),
            "Something is wrong with index from vertical layout");

        var clanMember = clanMemberWithCardRequests[index];
        var clanMemberRequestElementObject = PoolManager.Instance.RentObject(poolName, elementContainer);
        var clanMemberRequestElement =
            clanMemberRequestElementObject.GetComponent<ClanMemberDonationRequestElement>();

        clanMemberRequestElementLookup.Add(clanMember, clanMemberRequestElement);

        var gameDataCard = GameAuthentication.Instance.GameData
            .GetGameDataCardById(clanMember.Data.DonationRequest.GameDataCardID);
        Debug.Assert(gameDataCard != null, "Something is wrong with GameDataCard");

        clanMemberRequestElement.name = clanMember.Data.PlayerName + "_" + gameDataCard.ID;
        clanMemberRequestElement.Init(clanMember, gameDataCard, clanMember.Data.DonationRequest.GetTotalCardReceivedAmount());

        clanMemberRequestElement.RequestCompleted += OnRequestElementCompleted;
        clanMemberRequestElement.RequestExpired += OnRequestElementExpired;

        return clanMemberRequestElement.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Undoes CreateClanMemberDonationRequestElement for the same index: it unhooks the element's
    /// events, returns the element to the pool and removes it from the lookup. The list must still
    /// hold the same member at that index for the lookup to find the right element.
    /// </summary>
    public void CleanUpClanMemberDonationRequestElement(int index)
    {
        Debug.Assert(index >= 0 && index <= (clanMemberWithCardRequests.Count - 1),
            "Something is wrong with index from vertical layout");

        var clanMember = clanMemberWithCardRequests[index];
        Debug.Assert(clanMemberRequestElementLookup.ContainsKey(clanMember), "Something is wrong with clan member");

        var clanMemberRequestElement = clanMemberRequestElementLookup[clanMember];
        clanMemberRequestElement.RequestCompleted -= OnRequestElementCompleted;
        clanMemberRequestElement.RequestExpired -= OnRequestElementExpired;

        PoolManager.Instance.ReturnObject(clanMemberRequestElement);

        clanMemberRequestElementLookup.Remove(clanMember);
    }

    /// <summary>
    /// Refreshes the counter, the player's own element and the member list. If the local player's
    /// request expired with nothing received, a message is shown. Its callback claims the request
    /// behind a loading overlay, then redraws the player's element and clears the notification
    /// badge.
    /// </summary>
    private void UpdateDisplay()
    {
        Debug.Assert(isInitialized == true, "This should not be called before Init()");

        SetDonationLimitText(
            "clans/donation-dialog/donation-limit-message".Get(),
            CalculateDonatedAmount(),
            GetDonationLimitPerDay()
        );

        playerDonationRequestElement.Display();

        if (ShouldDisplayRequestTimeOutDialog() == true)
        {
            HopeDialogHelper.ShowMessage("clans/donation-request-time-out/header-message".Get(),
                "clans/donation-request-time-out/message".Get(),
                () =>
                {
                    LoadingOverlay.ShowLoading(true);
                    ClanSystem.Instance.PlayerClan.DonationManager.Claim((result) =>
                    {
                        playerDonationRequestElement.Display();
                        clanDialogTabController.DisplayCardDonationNotification(false);
                        LoadingOverlay.LoadingFinish();
                    });
                });
        }

        UpdateClanMemberRequestDisplay();
    }

    /// <summary>
    /// The null checks let Init and OnDialogClosed run when the clan has no donation manager. This
    /// method and the unsubscribe method must list the same handlers so that every handler added is
    /// later removed.
    /// </summary>
    private void SubscribeToDonationManagerEvents()
    {
        if (clan != null && clan.DonationManager != null)
        {
            clan.DonationManager.CardDonationReceived += OnCardDonationReceived;
            clan.DonationManager.DonationRequestReceived += OnDonationRequestReceived;
            clan.DonationManager.ClaimDonationRequestReceived += OnClaimDonationRequestReceived;
        }
    }

    private void UnsubscribeFromDonationManagerEvents()
    {
        if (clan != null && clan.DonationManager != null)
        {
            clan.DonationManager.CardDonationReceived -= OnCardDonationReceived;
            clan.DonationManager.DonationRequestReceived -= OnDonationRequestReceived;
            clan.DonationManager.ClaimDonationRequestReceived -= OnClaimDonationRequestReceived;
        }
    }

    /// <summary>
    /// A change to the local member's data affects the daily count and, through the inventory, the
    /// owned count shown on every live row.
    /// </summary>
    private void OnClanMemberDataUpdated()
    {
        SetDonationLimitText(
            "clans/donation-dialog/donation-limit-message".Get(),
            CalculateDonatedAmount(),
            GetDonationLimitPerDay()
        );
        
        UpdateClanMemberRequestElements();
    }

    private void UpdateClanMemberRequestElements()
    {
        foreach (var kvp in clanMemberRequestElementLookup)
        {
            kvp.Value.UpdateLocalPlayerInfo();
        }
    }

    /// <summary>
    /// True only when the local member has a request, has received 0 cards for it, and the request
    /// has expired.
    /// </summary>
    private bool ShouldDisplayRequestTimeOutDialog()
    {
        var clanMember = clan.GetCurrentPlayerClanMember();

        var hasNotReceivedCardDonation
            = clanMember.Data.DonationRequest.GetTotalCardReceivedAmount() == 0;

        var isCardDonationRequestExpired = clanMember.HasExpiredCardDonationRequest();

        return clanMember != null
               && clanMember.HasCardRequest()
               && hasNotReceivedCardDonation
               && isCardDonationRequestExpired;
    }

    /// <summary>
    /// Leaves out the local player, who has a separate element, and members who can already claim.
    /// Newest requests come first: a timestamp of 200 sorts before 100.
    /// </summary>
    private List<ClanMember> GetClanMembersWithCardRequestWithoutLocalUser()
    {
        Debug.Assert(clan != null, "Clan cannot be null");

        return clan.GetClanMemberCardRequests()
            .Where(m => m.Data.PlayerID != CurrentPlayer.Profile.PlayerId && m.CanClaimCardRequest() == false)
            .OrderByDescending(t => t.Data.RequestCardTimeStamp).ToList();
    }

    private int GetDonationLimitPerDay()
    {
        return GameAuthentication.Instance.GameData.GetMaximumDonationAmountPerDay(
            CurrentPlayer.Profile.GetPVPRank());
    }

    /// <summary>
    /// Worked out from what is left of the daily allowance. Example: a limit of 30 with 12
    /// remaining gives 18, shown as 18/30. The remaining value is read through ClanSystem's player
    /// clan, not through the clan field.
    /// </summary>
    private int CalculateDonatedAmount()
    {
        return GetDonationLimitPerDay() - (int) ClanSystem.Instance.PlayerClan.GetCurrentPlayerClanMember().Data
            .RemainingDailyDonation;
    }

    /// <summary>
    /// The local player's progress goes to that player's own element. Other members are updated
    /// only if they have a live row; a row created later reads the current total in Init.
    /// </summary>
    private void OnCardDonationReceived(ClanMember clanMember)
    {
        if (clanMember.Data.PlayerID == CurrentPlayer.Profile.PlayerId)
        {
            playerDonationRequestElement.UpdateDonationProgress(clanMember.Data.DonationRequest
                .GetTotalCardReceivedAmount());
        }
        else
        {
            if (clanMemberRequestElementLookup.TryGetValue(clanMember, out var clanMemberRequestElement))
            {
                clanMemberRequestElement
                    .UpdateDonationProgress(
                        clanMember.Data.DonationRequest.GetTotalCardReceivedAmount());
            }
        }
    }

    /// <summary>
    /// A new request is expected from a member who has no row yet. The whole list is rebuilt so the
    /// member appears in timestamp order.
    /// </summary>
    private void OnDonationRequestReceived(ClanMember clanMember)
    {
        Debug.Assert(clanMemberRequestElementLookup.ContainsKey(clanMember) == false,
            $"Something is wrong with request element for clan member: {clanMember.Data.PlayerName}");

        UpdateClanMemberRequestDisplay();
    }

    /// <summary>
    /// Rebuilds only when the claiming member currently has a live row.
    /// </summary>
    private void OnClaimDonationRequestReceived(ClanMember clanMember)
    {
        if (clanMemberRequestElementLookup.ContainsKey(clanMember))
        {
            UpdateClanMemberRequestDisplay();
        }
    }

    /// <summary>
    /// Clears the renderer before replacing the list, then registers one row per member so the
    /// layout matches the new count.
    /// </summary>
    private void UpdateClanMemberRequestDisplay()
    {
        donationRequestRenderController.Clear();
        clanMemberWithCardRequests = GetClanMembersWithCardRequestWithoutLocalUser();
        InitClanMemberLayout();
    }

    private void InitClanMemberLayout()
    {
        foreach (var member in clanMemberWithCardRequests)
        {
            donationRequestRenderController.AddRowInfo(clanMemberElementHeight);
        }

        donationRequestRenderController.InitContentSizeAndPosition();
    }

    private void SetDonationLimitText(string text, int donatedAmount, int donationLimit)
    {
        // Example: 18 donated out of 30 shows the message, then 18 in the configured color, then
        // /30.
        donationLimitText.text = $"{text} <color=#{donationLimitColorCode}>{donatedAmount}</color>/{donationLimit}";
    }

    /// <summary>
    /// Both expiry and completion trigger a rebuild, which filters the members again from the
    /// clan's current data.
    /// </summary>
    private void OnRequestElementExpired(BaseDonationRequestElement requestElement)
    {
        Debug.Assert(clanMemberRequestElementLookup.ContainsKey(requestElement.Requester),
            "Something is wrong with request element");

        UpdateClanMemberRequestDisplay();
    }

    private void OnRequestElementCompleted(BaseDonationRequestElement requestElement)
    {
        Debug.Assert(clanMemberRequestElementLookup.ContainsKey(requestElement.Requester),
            "Something is wrong with request element");

        UpdateClanMemberRequestDisplay();
    }

    private void Awake()
    {
        PoolManager.Instance.CreatePoolIfNotExists(poolName, clanMemberDonationRequestElementPrefab, poolOptions);
    }

    /// <summary>
    /// Removes what Init subscribed and releases the elements. Returning rows to the pool is
    /// skipped when no PoolManager instance exists, and rows that were already destroyed are
    /// skipped one by one.
    /// </summary>
    private void OnDialogClosed(BaseDialog dialog)
    {
        UnsubscribeFromDonationManagerEvents();

        if (clan != null && clan.GetCurrentPlayerClanMember() != null)
        {
            clan.GetCurrentPlayerClanMember().ClanMemberDataUpdated -= OnClanMemberDataUpdated;   
        }
        
        if (playerDonationRequestElement != null)
        {
            playerDonationRequestElement.CleanUp();
        }

        if (clanMemberRequestElementLookup != null && MonoSingleton<PoolManager>.HasInstance)
        {
            foreach (var kvp in clanMemberRequestElementLookup)
            {
                if (kvp.Value != null)
                {
                    kvp.Value.CleanUp();
                    PoolManager.Instance.ReturnObject(kvp.Value);
                }
            }
        }
    }
}
