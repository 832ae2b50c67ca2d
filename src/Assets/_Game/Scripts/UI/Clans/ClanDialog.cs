/*
 * Shows one clan's info panel, chat and friendly-match area, and changes what is visible depending
 * on whether the current player is an admin, a plain member or an outsider. The static Show
 * overloads pick or load the Clan, create the dialog, call Init and display it. Init works out
 * membership, subscribes to clan, chat and button events, and sets the layout. Start replays
 * stored chat history, and OnChatMessage then handles live events. Joining, leaving and closing
 * each rebuild or release the member-only subscriptions. Outgoing messages pass through a
 * per-dialog rate limit built on a list of send timestamps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Clans;
using System;
using TaltaTix.UI;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Hope.Analytics;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.Utilities;
using TaltaTix.BadWord;

namespace TaltaTix.Hope.UI.Clans
{
    using TaltaTix.Dialog;
    using TaltaTix.Utilities;

    public class ClanDialog : BaseDialog, IChatMessageListener
    {
        /// <summary>
        /// Placeholder used in Awake to create the TopBar whose back button runs the close
        /// confirmation and ReadyToCloseDialog.
        /// </summary>
        [SerializeField, NotNull] private PrefabPlaceholder topBarPrefabPlaceHolder = default;

        [Header("Header"), SerializeField, NotNull] private ClanDialogTabController tabController = default;

        [Header("Left Panel"), SerializeField, NotNull] private Text                       clanName                     = default;
        [SerializeField, NotNull]                       private Text                       clanDescription              = default;
        [SerializeField, NotNull]                       private PrefabPlaceholder          clanBadgePlaceholder         = default;
        [SerializeField, NotNull]                       private HopeButton                 editClanButton               = default;
        [SerializeField, NotNull]                       private Text                       clanStrengthNumberText       = default;
        [SerializeField, NotNull]                       private Text                       onlineMemberText             = default;
        [SerializeField, NotNull]                       private Text                       tournamentWonTitletext       = default;
        [SerializeField, NotNull]                       private Text                       tournamentWonValueText       = default;
        [SerializeField, NotNull]                       private Text                       clanTypeTitleText            = default;
        [SerializeField, NotNull]                       private Text                       clanTypeValuetext            = default;
        [SerializeField, NotNull]                       private Text                       requiredPVPRatingTitleText   = default;
        [SerializeField, NotNull]                       private Text                       requiredPVPRatingValueText   = default;
        [SerializeField, NotNull]                       private Text                       locationTitleText            = default;
        [SerializeField, NotNull]                       private Text                       locationValueText            = default;
        [SerializeField, NotNull]                       private FriendlyMatchPanel         friendlyMatchPanel           = default;
        [SerializeField, NotNull]                       private JoinClanPanelController    joinClanPanelController      = default;

        [Header("Right Panel"), SerializeField, NotNull] private OnlineStatusPanel          onlineStatusPanel        = default;
        [SerializeField, NotNull]                        private ChatInputField             chatInputField           = default;
        [SerializeField, NotNull]                        private HopeButton                 chatInputButton          = default;
        [SerializeField, NotNull]                        private ScrollRect                 scrollRect               = default;
        [SerializeField, NotNull]                        private ChatMessagesContainer      messagesContainer        = default;
        [SerializeField, NotNull]                        private HopeButton                 leaveClanButton          = default;
        [SerializeField, NotNull]                        private GameObject                 inputContainer           = default;
        [SerializeField, NotNull]                        private Text                       memberOnlyText           = default;


        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        /// <summary>
        /// Shared state set by Init and rebuilt by OnJoinedClan; isClanMember also decides which
        /// subscriptions OnDestroy and LeaveClanConfirmation release.
        /// </summary>
        Clan clan          = null;
        ClanBadge clanBadge  = null;
        bool isClanAdmin   = default;
        bool isClanMember  = default;
        /// <summary>
        /// Set once an AcceptFriendlyMatch event arrives so that OnClosed does not cancel a request
        /// that was already accepted.
        /// </summary>
        bool isFriendlyMatchAccepted = false;

        /// <summary>
        /// Built per instance; UpdateClanInfo indexes it directly, so a ClanType other than these
        /// three keys would throw KeyNotFoundException.
        /// </summary>
        readonly Dictionary<ClanType, string> ClanTypeLocalizationLookup = new Dictionary<ClanType, string>()
        {
            { ClanType.Open   , "clans/common/type/open".Get() },
            { ClanType.Request, "clans/common/type/request".Get() },
            { ClanType.Closed , "clans/common/type/closed".Get() },
        };

        /// <summary>
        /// Written as a side effect of ReadyToCloseDialog; when true the back-button handler
        /// returns without asking for confirmation.
        /// </summary>
        bool  canClose = false;
        TopBar topbar  = null;

        /// <summary>
        /// Fills the info panel and online count before subscribing to their change events, so the
        /// dialog shows data at once. Member-only hooks (chat listener, friendly match, leave and
        /// edit buttons) are attached only when the current player's ID is found in the clan's
        /// member list.
        /// </summary>
        public void Init(Clan clan)
        {
            this.clan = clan;

            UpdateClanInfo();
            OnOnlineStatusChanged();
            clan.OnlineStatusChanged += OnOnlineStatusChanged;
            clan.ClanDataUpdated += UpdateClanInfo;

            chatInputButton.SetTargetSound(SoundIDs.ChatButton);
            messagesContainer.Init(clan);

            // The && short-circuit means CanChangeSettings is only asked for when the player is a
            // member.
            isClanMember = clan.GetMemberByID(CurrentPlayer.Profile.PlayerId) != null;
            isClanAdmin = isClanMember && clan.GetCurrentPlayerClanMember().CanChangeSettings();
            if (isClanMember)
            {
                clan.Chat.RegisterChatListener(this, chatEvents);
                clan.FriendlyMatch.FriendlyMatchCreated += OnFriendlyMatchCreated;
                // Resets the played-friendly-match flag each time a member opens the dialog.
                clan.FriendlyMatch.SetPlayedFriendlyMatch(false);
                leaveClanButton.ButtonClicked += OnLeaveClanButtonClicked;
                editClanButton.ButtonClicked += OnEditClanButtonClicked;
            }
            isFriendlyMatchAccepted = false;
            chatInputField.Submited += OnChatMessageSubmit;

            // Must run after both membership flags are set, because it chooses the visible
            // controls from them.
            SetDisplay();

            UIEventsHelper.AddMousePressListener(chatInputButton.gameObject, OnChatButtonPress);

            joinClanPanelController.Init(clan, isClanMember);
            joinClanPanelController.JoinedClan += OnJoinedClan;
            tabController.Init(this, clan, isClanMember);
        }

        /// <summary>
        /// A null clan means the player's own clan. Only that case logs chat access, using the
        /// player clan's ID.
        /// </summary>
        public static void Show(Clan clan = null)
        {
            var dialog = DialogManager.Instance.Factory.Create<ClanDialog>();

            Debug.Assert(clan != null || ClanSystem.Instance.PlayerClan != null, "PlayerClan is not initialized!");
            dialog.Init(clan == null ? ClanSystem.Instance.PlayerClan : clan);
            DialogManager.Instance.ShowDialog(dialog);
            if (clan == null)
            {
                HopeAnalytics.Instance.Clan.LogAccessChat(ClanSystem.Instance.PlayerClan.Data.ID); 
            }
        }

        /// <summary>
        /// When the ID is the player's own clan, the loaded Clan is reused and no request is sent.
        /// Otherwise the clan data is fetched and wrapped in a new Clan. The loading overlay is
        /// finished in every branch before the dialog or the error message appears.
        /// </summary>
        public static void Show(string clanId)
        {
            LoadingOverlay.ShowLoading(true);
            if (ClanSystem.Instance.PlayerClan != null && clanId == ClanSystem.Instance.PlayerClan.Data.ID)
            {
                LoadingOverlay.LoadingFinish();
                Show();
                return;
            }
            ClanSystem.Instance.GetClanInfo(clanId, (isSuccess, clanData) =>
            {
                LoadingOverlay.LoadingFinish();
                if (isSuccess)
                {
                    Show(new Clan(clanData));
                }
                else
                {
                    HopeDialogHelper.ShowMessage("common/misc/error".Get(), "clans/common/error/failed-to-load-clan".Get());
                }
            });
        }

        /// <summary>
        /// Initialises ClanSystem for the newly joined clan and then shows the player clan. If
        /// initialisation fails, only the overlay is closed and no dialog opens.
        /// </summary>
        public static void ShowOnJoin(string clanId)
        {
            LoadingOverlay.ShowLoading(true);
            ClanSystem.Instance.Initialize(clanId, initialized =>
            {
                Debug.Assert(initialized, "Clan wasn't initialized for current player!");
                LoadingOverlay.LoadingFinish();
                if (initialized)
                {
                    Show();
                }
            });
        }

        /// <summary>
        /// Each event first goes through the display filter, and a sound plays only when another
        /// player sent it. Events that settle a join request remove the matching JoinRequest entry,
        /// keyed by the player ID carried in the event. For example, an AcceptJoinEvent whose
        /// NewMemberID is "p1" removes the JoinRequest owned by "p1".
        /// </summary>
        public void OnChatMessage(ChatEvent chatMessage)
        {
            AddMessageToChat(chatMessage);

            if (chatMessage.OwnerID != Singleton<PlayerManager>.Instance.CurrentPlayer.Profile.PlayerId)
            {
                SoundManager.Instance.Play(SoundIDs.MessageIncoming.Path);
            }

            switch (chatMessage.EventType)
            {
                case ChatEvent.Type.JoinRequest:
                    // Only members whose role lets them accept join requests get the member-tab
                    // notification.
                    if (isClanMember && clan.GetCurrentPlayerClanMember().CanAcceptJoinRequest())
                    {
                        tabController.DisplayClanMemberNotification(true);
                    }
                    break;

                case ChatEvent.Type.AcceptJoinRequest:
                    RemoveMessageFromChat(ChatEvent.Type.JoinRequest, ((AcceptJoinEvent)chatMessage).NewMemberID);
                    break;

                case ChatEvent.Type.RequestDecline:
                    RemoveMessageFromChat(ChatEvent.Type.JoinRequest, ((DeclinedEvent)chatMessage).DeclinedPlayerID);
                    break;

                case ChatEvent.Type.RequestCancel:
                    RemoveMessageFromChat(ChatEvent.Type.JoinRequest, ((CancelEvent)chatMessage).OwnerID);
                    break;

                case ChatEvent.Type.CancelFriendlyMatch:
                     UpdateFriendlyMatchPanel();
                    break;

                // The friendly-match panel is refreshed only when the player who went offline owns
                // the pending friendly-match request.
                case ChatEvent.Type.Offline:
                    OfflineEvent offlineEvent = (OfflineEvent)chatMessage;
                    if (clan.FriendlyMatch.HasPendingRequest() && offlineEvent.OwnerID == clan.FriendlyMatch.PendingRequest.OwnerID)
                    {
                        UpdateFriendlyMatchPanel();
                    }
                    break;

                case ChatEvent.Type.AcceptFriendlyMatch: 
                    isFriendlyMatchAccepted = true;
                    UpdateFriendlyMatchPanel(); 
                    break;
            }
        }

        /// <summary>
        /// Depends on topbar, which is created in Awake.
        /// </summary>
        public void SetTopbarTitle(string title)
        {
            Debug.Assert(!string.IsNullOrEmpty(title), "Title cannot be null or empty");
            topbar.SetTitle(title);
        }

        /// <summary>
        /// Runs after the join panel reports a join. It swaps in ClanSystem's player clan,
        /// recomputes the flags and attaches the member-only hooks. The button handlers are removed
        /// before being added, so a repeated join cannot register them twice.
        /// </summary>
        private void OnJoinedClan(string clanId)
        {
            LoadingOverlay.ShowLoading(true);
            ClanSystem.Instance.Initialize(clanId, initialized =>
            {
                Debug.Assert(initialized, "Clan wasn't initialized for current player!");
                if(initialized)
                {
                    clan = ClanSystem.Instance.PlayerClan;
                    isClanMember = clan.GetMemberByID(CurrentPlayer.Profile.PlayerId) != null;
                    isClanAdmin = isClanMember && clan.GetCurrentPlayerClanMember().CanChangeSettings();
                    
                    clan.Chat.RegisterChatListener(this, chatEvents);
                    clan.FriendlyMatch.FriendlyMatchCreated += OnFriendlyMatchCreated;
                    clan.FriendlyMatch.SetPlayedFriendlyMatch(false);
                    leaveClanButton.ButtonClicked -= OnLeaveClanButtonClicked;
                    leaveClanButton.ButtonClicked += OnLeaveClanButtonClicked;
                    editClanButton.ButtonClicked -= OnEditClanButtonClicked;
                    editClanButton.ButtonClicked += OnEditClanButtonClicked;
                        
                    // The friendly panel, tabs and join panel are re-initialised with the new Clan
                    // object before the layout and info are refreshed.
                    friendlyMatchPanel.Init(clan);
                    tabController.Init(this, clan, isClanMember);
                    joinClanPanelController.Init(clan, isClanMember);
                    SetDisplay();
                    UpdateClanInfo();
                }
                // Runs whether or not initialisation succeeded, so the overlay never stays up.
                LoadingOverlay.LoadingFinish();
            });
        }

        /// <summary>
        /// Checks run in order: the clan must allow its member count to drop, then an active
        /// tournament adds a warning step. The tournament path therefore shows two confirmations,
        /// since LeaveClanConfirmation asks again.
        /// </summary>
        private void OnLeaveClanButtonClicked()
        {
            if (!clan.CanReduceMemberCount())
            {
                HopeDialogHelper.ShowMessage("clans/clan-info-dialog/unable-to-leave-minimum-title".Get(), "clans/clan-info-dialog/unable-to-leave-minimum-message".Get());
                return;
            }
            
            
            // A non-empty TournamentID is treated as a tournament that has already started.
            var hasStartedTournament = !string.IsNullOrEmpty(clan.Data.TournamentID);
            if(hasStartedTournament)
            {
                var confirm = HopeDialogHelper.ShowConfirmation(
                  title: "clans/clan-info-dialog/leave-message-title".Get(),
                  message: "clans/clan-info-dialog/leave-message-tournament-warning".Get(),
                  result =>
                  {
                      if (result)
                      {
                          LeaveClanConfirmation();
                      }
                  });
            }
            else
            {
                LeaveClanConfirmation();
            }
        }

        private void OnEditClanButtonClicked()
        {
            var dialog = DialogManager.Instance.Factory.Create<ClanEditDialog>();
            dialog.Init(clan);
            DialogManager.Instance.ShowDialog(dialog);
        }

        private void OnChatMessageSubmit(string message)
        {
            PostMessage(message);
        }

        /// <summary>
        /// The first press on the button only focuses the input. A press while the input is focused
        /// sends its text.
        /// </summary>
        private void OnChatButtonPress()
        {
            if (chatInputField.IsSelected)
            {
                PostMessage(chatInputField.text);
            }
            else
            {
                chatInputField.Select();
            }
        }

       
        /// <summary>
        /// Every optional control is hidden first, and then a branch enables its own set: admins
        /// get status, edit, leave and input; members get the same without edit; outsiders get only
        /// the member-only text and hidden friendly-match buttons. Because isClanAdmin requires
        /// membership, the first branch implies the second's conditions.
        /// </summary>
        private void SetDisplay()
        {
            editClanButton.gameObject.SetActive(false);
            leaveClanButton.gameObject.SetActive(false);
            memberOnlyText.gameObject.SetActive(false);
            onlineStatusPanel.gameObject.SetActive(false);
            inputContainer.SetActive(false);

            if (isClanMember && isClanAdmin)
            {
                onlineStatusPanel.gameObject.SetActive(true);
                editClanButton.gameObject.SetActive(true);
                leaveClanButton.gameObject.SetActive(true);
                inputContainer.SetActive(true);
            }
            else if (isClanMember)
            {
                onlineStatusPanel.gameObject.SetActive(true);
                leaveClanButton.gameObject.SetActive(true);
                inputContainer.SetActive(true);
            }
            else
            {
                memberOnlyText.gameObject.SetActive(true);
                friendlyMatchPanel.HideButtons(true);
            }
        }

        /// <summary>
        /// JoinRequest events are in chatEventsSet for the listener registration but are never
        /// added to the list. Any type outside the set is dropped as well. The view still scrolls
        /// to the bottom even when nothing was added.
        /// </summary>
        private void AddMessageToChat(ChatEvent chatMessage)
        {
            var isJoinRequestNotification = chatMessage.EventType == ChatEvent.Type.JoinRequest;
            if (chatEventsSet.Contains(chatMessage.EventType) && !isJoinRequestNotification)
            {
                messagesContainer.AddMessage(chatMessage);
            }
            MoveToBottom();
        }

        private void MoveToBottom()
        {
            // Forces a layout rebuild so the new content size is known before the normalized
            // position is set. In ScrollRect, a vertical value of 0 is the bottom.
            Canvas.ForceUpdateCanvases();
            scrollRect.verticalNormalizedPosition = 0;
            messagesContainer.MoveToBottom();
        }

        /// <summary>
        /// Removes the message from both the clan's stored chat and the on-screen container, so
        /// that a replay in Start will not bring it back.
        /// </summary>
        private void RemoveMessageFromChat(ChatEvent.Type type, string ownerID)
        {
            if (chatEventsSet.Contains(type))
            {
                clan.Chat.RemoveMessage(type, ownerID);
                messagesContainer.RemoveMessage(type, ownerID);
            }
        }

        /// <summary>
        /// The badge is created only on the first call and then reused. It is centred and moved to
        /// first sibling, so it draws beneath the other children.
        /// </summary>
        private void UpdateClanInfo()
        {
            if(clanBadge == null)
            {
                clanBadge = clanBadgePlaceholder.Instantiate<ClanBadge>();
                (clanBadge.transform as RectTransform).CenterAnchors();
                clanBadge.transform.SetAsFirstSibling();
            }

            clanName.text                  = clan.Data.Name;
            clanTypeValuetext.text         = ClanTypeLocalizationLookup[clan.Data.Type];
            clanDescription.text           = clan.Data.Description;
            clanStrengthNumberText.text    = clan.GetClanPvpRating().ToString();
            // A required rating of 0 is shown as "NO" instead of a number.
            requiredPVPRatingValueText.text = (clan.Data.PvpRatingRequired == 0) ? "NO" : clan.Data.PvpRatingRequired.ToString();
            tournamentWonValueText.text    = clan.Data.TournamentWon.ToString();
            // Shown as current/maximum, e.g. 12 members with a limit of 50 gives "12/50".
            onlineMemberText.text          = $"{clan.Members.Count}/{(GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.MaxPlayerInClan)}";
            locationValueText.text         = clan.Data.Country;

            clanBadge.SetData(clan.Data.Badge);
        }

        /// <summary>
        /// Leaders see a different warning text. After confirmation, the chat and friendly-match
        /// listeners are released before the leave request. On success the dialog stays open in
        /// outsider mode and its message list is emptied. On failure the response error is shown.
        /// </summary>
        private void LeaveClanConfirmation()
        {
            var member = clan.GetMemberByID(CurrentPlayer.Profile.PlayerId);
            var isLeader = member.Role == Role.Leader;
            var message = isLeader ? "clans/clan-info-dialog/leave-message-leader-warning".Get() : "clans/clan-info-dialog/leave-message".Get();
            var confirm = HopeDialogHelper.ShowConfirmation(
                title: "clans/clan-info-dialog/leave-message-title".Get(),
                message: message,
                result =>
                {
                    if (result)
                    {
                        if (isClanMember)
                        {
                            clan.Chat.UnregisterChatListener(this);
                            clan.FriendlyMatch.FriendlyMatchCreated -= OnFriendlyMatchCreated;
                        }
                        LoadingOverlay.ShowLoading(true);
                        // Leaving goes through ClanSystem, which only acts on the player's own
                        // clan, so the shown clan must be that one.
                        Debug.Assert(ClanSystem.Instance.PlayerClan == clan, "Leaving non-player clan is not permited!");
                        ClanSystem.Instance.LeaveClan(response =>
                        {
                            LoadingOverlay.LoadingFinish();
                            if (response.IsSuccess)
                            {
                                isClanMember = false;
                                SetDisplay();
                                messagesContainer.RemoveAllMessages();
                            }
                            else
                            {
                                HopeDialogHelper.ShowResponseError(response);
                            }
                        });
                    }
                });
        }

        private void OnOnlineStatusChanged()
        {
            onlineStatusPanel.UpdateOnlineStatus(clan.GetOnlinePlayersCount(), clan.Members.Count);
        }

        /// <summary>
        /// Only asks for confirmation when ReadyToCloseDialog last stored false. It closes on
        /// confirm and otherwise does nothing.
        /// </summary>
        private void OnTopBarBackButtonClicked()
        {
            if (canClose)
            {
                return;
            }

            string confirmMessageKey = "clans/leave-clan-dialog/title".Get();
            string confirmDescriptionKey = "clans/leave-clan-dialog/message".Get();
            var modalDialogs = HopeDialogHelper.ShowConfirmation(
                title: confirmMessageKey,
                message: confirmDescriptionKey,
                (result) =>
                {
                    if (result)
                    {
                        Close();
                    }
                });
        }

        /// <summary>
        /// Returns false only for a member who owns the clan's pending friendly-match request. The
        /// assignment also stores the result in canClose for the back-button handler.
        /// </summary>
        private bool ReadyToCloseDialog()
        {
            return canClose = !(isClanMember &&
                                clan.FriendlyMatch.HasPendingRequest() &&
                                clan.FriendlyMatch.PendingRequest.OwnerID == CurrentPlayer.Profile.PlayerId);
        }

        /// <summary>
        /// Creates the top bar and registers ReadyToCloseDialog as the back button's validation
        /// function.
        /// </summary>
        private void Awake()
        {
            topbar = topBarPrefabPlaceHolder.Instantiate<TopBar>();
            
            topbar.GetBackButton().ButtonClicked += OnTopBarBackButtonClicked;
            topbar.GetBackButton().SetValidationFunction(ReadyToCloseDialog);
        }

        /// <summary>
        /// The friendly-match panel is initialised on the first activation that finds the player is
        /// a member; the IsInitialized check keeps later activations from repeating it.
        /// </summary>
        protected override void OnActive()
        {
            base.OnActive();

            if (isClanMember && !friendlyMatchPanel.IsInitialized)
            {
                friendlyMatchPanel.Init(clan);
            }
        }

        /// <summary>
        /// Requests created by the current player are ignored here.
        /// </summary>
        private void OnFriendlyMatchCreated()
        {
            if (!clan.FriendlyMatch.PendingRequest.IsSentByCurrentPlayer())
            {
                UpdateFriendlyMatchPanel();
            }
        }

        private void UpdateFriendlyMatchPanel()
        {
            friendlyMatchPanel.UpdateCurrentDisplayState();
        }

        private bool ShouldDisplayFriendlyMatchPanel()
        {
            return clan.FriendlyMatch.HasPendingRequest();
        }

        /// <summary>
        /// Replays the clan's stored chat for members only. Each message goes through the same
        /// filter as live events, and the view scrolls after each one. Init must have run before
        /// this, which the assert checks.
        /// </summary>
        private void Start()
        {
            Debug.Assert(clan != null, "Init should be called before start!");
            if (isClanMember)
            {
                for (int i = 0; i < clan.Chat.Messages.Count; i++) 
                {
                    AddMessageToChat(clan.Chat.Messages[i]);
                }
            }
        }

        /// <summary>
        /// Mirrors the subscriptions made in Init: the clan events always, and the member-only
        /// hooks only while isClanMember is still true.
        /// </summary>
        private void OnDestroy()
        {
            clan.OnlineStatusChanged -= OnOnlineStatusChanged;
            clan.ClanDataUpdated -= UpdateClanInfo;
            if (isClanMember)
            {
                clan.Chat.UnregisterChatListener(this);
                clan.FriendlyMatch.FriendlyMatchCreated -= OnFriendlyMatchCreated;
            }
        }

        /// <summary>
        /// A pending request owned by this player that nobody accepted is cancelled on close.
        /// Leave-chat analytics use the player's own clan ID whenever one exists, whichever clan
        /// was shown.
        /// </summary>
        protected override void OnClosed()
        {
            base.OnClosed();

            if (isClanMember && clan.FriendlyMatch.HasPendingRequest() && clan.FriendlyMatch.PendingRequest.OwnerID == CurrentPlayer.Profile.PlayerId && !isFriendlyMatchAccepted)
            {
                clan.FriendlyMatch.CancelRequest(null);
            }

            if (ClanSystem.Instance.PlayerClan != null)
            {
                HopeAnalytics.Instance.Clan.LogLeaveChat(ClanSystem.Instance.PlayerClan.Data.ID);
            }
        }

        #region Chat validation
        /// <summary>
        /// Passed to RegisterChatListener as the event types this dialog listens to. The HashSet
        /// copy below serves fast membership checks.
        /// </summary>
        static readonly ChatEvent.Type[] chatEvents =
        {
            ChatEvent.Type.Say,
            ChatEvent.Type.Online,
            ChatEvent.Type.Offline,
            ChatEvent.Type.JoinRequest,
            ChatEvent.Type.Left,
            ChatEvent.Type.Joined,
            ChatEvent.Type.Edit,
            ChatEvent.Type.Kicked,
            ChatEvent.Type.RequestDecline,
            ChatEvent.Type.RequestCancel,
            ChatEvent.Type.Promoted,
            ChatEvent.Type.DonationRequest,
            ChatEvent.Type.DonationReceived,
            ChatEvent.Type.CardClaim,
            ChatEvent.Type.AcceptJoinRequest,
            ChatEvent.Type.FriendlyMatchResult,
            ChatEvent.Type.CancelFriendlyMatch,
            ChatEvent.Type.AcceptFriendlyMatch,
            ChatEvent.Type.TournamentRegistered,
        };

        static readonly HashSet<ChatEvent.Type> chatEventsSet = new HashSet<ChatEvent.Type>(chatEvents);
        #endregion

        #region Sending messages control
        /// <summary>
        /// Send times in realtimeSinceStartup seconds. Entries are only appended, and
        /// GetSendCooldown ignores those older than the check period.
        /// </summary>
        private List<float> sentMessagesTime = new List<float>();

        /// <summary>
        /// The cooldown is checked before the empty-text check. The timestamp is recorded before
        /// the message is sent, and bad words are replaced with '*' before posting.
        /// </summary>
        private void PostMessage(string message)
        {
            int cooldown = GetSendCooldown();
            if (cooldown > 0)
            {
                HopeDialogHelper.ShowMessage(
                    title: "clans/chat/cooldown-message-title".Get(),
                    message: string.Format("clans/chat/cooldown-message-description".Get(), cooldown));

                return;
            }

            if (string.IsNullOrEmpty(message))
            {
                HopeDialogHelper.ShowMessage(
                    title: "clans/chat/empty-message-title".Get(),
                    message: "clans/chat/empty-message-desc".Get());

                return;
            }

            sentMessagesTime.Add(Time.realtimeSinceStartup);

            chatInputField.Clear();
            clan.Chat.PostMessage(Singleton<BadWordFilter>.Instance.ReplaceAll(message, '*'));
        }

        /// <summary>
        /// Counts sends within the last checkPeriod seconds and tracks the smallest remaining wait,
        /// rounded to whole seconds. For example, with period 10 and limit 3, sends aged 1, 2, 3
        /// and 9 seconds give waits 9, 8, 7 and 1. The count is 4, which is over 3, so the method
        /// returns 1.
        /// </summary>
        private int GetSendCooldown()
        {
            int checkPeriod = GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.ChatMessageLimitTime;
            int messageLimit = GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.ChatMessageLimitCount;
            int messageCount = 0;
            int smallestCooldown = 0;

            float time = Time.realtimeSinceStartup;
            for (int i = 0; i < sentMessagesTime.Count; i++)
            {
                float elapsedTime = time - sentMessagesTime[i];
                if (elapsedTime < checkPeriod)
                {
                    int cooldown = Mathf.RoundToInt(checkPeriod - elapsedTime);
                    if (messageCount == 0 || cooldown < smallestCooldown)
                    {
                        smallestCooldown = cooldown;
                    }
                    ++messageCount;
                }
            }

            // A cooldown applies only when the count is strictly above the limit, so limit + 1
            // sends fit in one window. A wait that rounds to 0 also allows the send.
            return messageCount > messageLimit ? smallestCooldown : 0;
        }
        #endregion
    }
}
