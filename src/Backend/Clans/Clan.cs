/*
 * Client-side model of one clan. It keeps the member list and the clan data, sends backend
 * requests for joining and managing the clan, and applies chat events pushed to it so local state
 * follows the server. Members and membersLookup are changed only together, through AddMember and
 * RemoveMember, so the list and the ID lookup stay in step. Request methods build their parameters
 * from Data.ID and the current player's ID and send them through BackendService. On success they
 * update local state and raise MembersUpdated or ClanDataUpdated before calling the caller's
 * callback. OnChatMessage is the entry point for server-pushed events and dispatches on the event
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Clans.Requests;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.Clans.Donation;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Utilities;
using TaltaTix.Notification.Local;
using TaltaTix.Hope.NotificationManagement;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
using TaltaTix.Backend;
using TaltaTix.UserAuthentication;

namespace TaltaTix.Hope.Clans
{
    public class Clan
    {
        /// <summary>
        /// Member lookup keyed by player ID, holding the same ClanMember objects as Members.
        /// </summary>
        private Dictionary<string, ClanMember> membersLookup;
        /// <summary>
        /// Join-request chat events keyed by requester player ID. Only the three-argument
        /// constructor creates this, so it stays null for a clan built from data alone; the
        /// chat-event paths that use it rely on the full constructor.
        /// </summary>
        private Dictionary<string, JoinRequestEvent> activeJoinRequestEvents;

        /// <summary>
        /// Handle of the scheduled "donation request expired" local notification for the current
        /// player, kept so it can be cancelled; null when none is scheduled.
        /// </summary>
        private LocalNotificationData donationRequestExpiredNotification;

        /// <summary>
        /// Raised after an Online or Offline chat event changes a member's online flag.
        /// </summary>
        public event Action OnlineStatusChanged;
        /// <summary>
        /// Raised after membership, a role, a name or a rating changes in Members.
        /// </summary>
        public event Action MembersUpdated;
        /// <summary>
        /// Raised after clan info or tournament fields in Data change.
        /// </summary>
        public event Action ClanDataUpdated;

        public Chat Chat { get; private set; }
        public DonationManager DonationManager { get; private set; }
        public FriendlyMatch FriendlyMatch { get; private set; }

        /// <summary>
        /// AddMember appends, so a member whose record is replaced (role change) moves to the end
        /// of this list.
        /// </summary>
        public List<ClanMember> Members { get; private set; }
        public ClanData Data { get; private set; }
        public TournamentManager TournamentManager { get; private set; }

        /// <summary>
        /// Data-only constructor: builds the member list but leaves Chat, DonationManager,
        /// FriendlyMatch, TournamentManager and activeJoinRequestEvents null, so methods using them
        /// need the other constructor.
        /// </summary>
        public Clan(ClanData data)
        {
            Data = data;
            PopulateClanMembers();
        }

        /// <summary>
        /// Full constructor; the assert requires the local player to be a member. Members are
        /// populated before the subsystems receive this instance, and the donation notification is
        /// scheduled last because it looks up the current player's member record.
        /// </summary>
        public Clan(ClanData data, ChatHistory history, FriendlyMatchEvent pendingFriendlyMatch)
        {
            Data = data;
            PopulateClanMembers();

            Debug.Assert(GetMemberByID(PlayerManagement.CurrentPlayer.Data.User.PlayerId) != null,
                "Player clan doesn't have local player as member!");

            activeJoinRequestEvents = new Dictionary<string, JoinRequestEvent>();

            Chat = new Chat(this, history);
            DonationManager = new DonationManager(this);
            FriendlyMatch = new FriendlyMatch(this, pendingFriendlyMatch);

            TournamentManager = new TournamentManager();

            ScheduleDonationExpiredNotification();
        }

        /// <summary>
        /// Members may be removed only when the clan is not registered in a tournament, or when it
        /// has more members than the configured requirement. With a requirement of 10 and a
        /// tournament set, 10 members gives false and 11 gives true.
        /// </summary>
        public bool CanReduceMemberCount()
        {
            return string.IsNullOrEmpty(Data.TournamentID) ||
                    Members.Count > Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.TournamentClanMemberRequirement;
        }

        /// <summary>
        /// Asks the server to join; the result either joins immediately or leaves a pending
        /// request. Joined adds the local player's record without raising MembersUpdated and clears
        /// the stored join request; Sent records a pending request for this clan.
        /// </summary>
        public void JoinRequest(Action<JoinClanRequestResult.ResultStatus, string> callback)
        {
            JoinClanRequest.Params parameters = new JoinClanRequest.Params()
            {
                ClanId = Data.ID,
                PlayerId = PlayerManagement.CurrentPlayer.Profile.PlayerId
            };

            JoinClanRequest request = new JoinClanRequest(parameters, result =>
            {
                if (result.IsSuccess)
                {
                    var endResult = (result as ResponseSuccess).ModelData as JoinClanRequestResult;
                    Debug.Assert(endResult != null, "End result data is not valid!");

                    switch (endResult.GetResultStatus())
                    {
                        case JoinClanRequestResult.ResultStatus.Joined:

                            AddMember(endResult.ClanMember);
                            PlayerManagement.CurrentPlayer.Data.ClearClanJoinRequest();
                            break;
                        case JoinClanRequestResult.ResultStatus.Sent:

                            PlayerManagement.CurrentPlayer.Data.AddClanJoinRequest(Data.ID, PlayerClanJoinRequest.JoinRequestStatus.Sent);
                            break;
                    }

                    // Other success statuses reach the callback with no local change; the message
                    // argument is null on every success path.
                    callback?.Invoke(endResult.GetResultStatus(), null);
                }
                else
                {
                    // Failures are reported as Error with a localized message.
                    callback.InvokeIfNotNull(JoinClanRequestResult.ResultStatus.Error, "clans/common/error/failed-to-join-clan".Get(null, true));
                }
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }
        
        /// <summary>
        /// Any previous notification is cancelled first so at most one is held. Requires the
        /// current player to be a member. Nothing is scheduled without a card request in progress;
        /// with 2 hours remaining, it fires 2 hours after the local current time.
        /// </summary>
        public void ScheduleDonationExpiredNotification()
        {
            CancelDonationExpiredNotification();

            ClanMember member = GetCurrentPlayerClanMember();

            if (!member.HasRequestCardInProgress())
            {
                return;
            }

            donationRequestExpiredNotification = new LocalNotificationData(
                "local-notification/clan/donation-request/expired/header".Get(null, false),
                "local-notification/clan/donation-request/expired/body".Get(null, false),
                DateTime.Now + member.GetRemainingTime(),
                null
            );

            MonoSingleton<LocalNotificationService>.Instance.ScheduleByData(donationRequestExpiredNotification);
        }

        /// <summary>
        /// Does nothing when no notification is held; otherwise cancels it and forgets the handle
        /// so a repeated call is a no-op.
        /// </summary>
        public void CancelDonationExpiredNotification()
        {
            if (donationRequestExpiredNotification != null)
            {
                MonoSingleton<LocalNotificationService>.Instance.CancelLocalNotification(donationRequestExpiredNotification);
                donationRequestExpiredNotification = null;
            }
        }

        /// <summary>
        /// If the local player is the one kicked, the player notification is queued, clan dialogs
        /// close and the player clan is destroyed, so this instance is not updated further.
        /// Otherwise the kicked member is removed and listeners are told.
        /// </summary>
        private void OnKicked(KickEvent kickEvent)
        {
            Debug.Assert(membersLookup.ContainsKey(kickEvent.KickerPlayerID),
                "Kicker is not a member of this clan!");
            Debug.Assert(membersLookup.ContainsKey(kickEvent.KickedPlayerID),
                "Kicked is not a member of this clan!");

            if (kickEvent.KickedPlayerID == PlayerManagement.CurrentPlayer.Data.User.PlayerId)
            {
                MonoSingleton<InGameNotificationManager>.Instance.EnqueueNotification(new ClanInGameNotificationData(this, kickEvent));
                ClanUIUtils.CloseAllClanDialogs();
                Singleton<ClanSystem>.Instance.DestroyPlayerClan();
            }
            else
            {
                RemoveMember(kickEvent.KickedPlayerID);
                MembersUpdated?.Invoke();
            }
        }

        /// <summary>
        /// On success removes the stored join request for this clan; the callback receives the raw
        /// response whether or not it succeeded.
        /// </summary>
        public void CancelJoinRequest(Action<Response> callback)
        {
            CancelClanRequest.Params parameters = new CancelClanRequest.Params()
            {
                ClanId = Data.ID,
                PlayerId = PlayerManagement.CurrentPlayer.Profile.PlayerId
            };

            CancelClanRequest request = new CancelClanRequest(parameters, result =>
            {
                if (result.IsSuccess)
                {
                    var endResult = (result as ResponseSuccess).ModelData as CancelClanRequestResult;
                    Debug.Assert(endResult != null, "End result data is not valid!");
                    Debug.Assert(endResult.IsOk(), "End result data code is not valid!");

                    PlayerManagement.CurrentPlayer.Data.RemoveClanJoinRequest(Data.ID);
                }

                callback?.Invoke(result);
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        /// <summary>
        /// Only sends the request; the caller's callback is passed straight through. No local state
        /// changes here: new members are added only by JoinRequest's Joined result and by the
        /// Joined chat event.
        /// </summary>
        public void AcceptJoinRequest(string requesterID, Action<Response> callback)
        {
            AcceptClanRequest.Params parameters = new AcceptClanRequest.Params()
            {
                ClanId = Data.ID,
                ClanMemberId = PlayerManagement.CurrentPlayer.Profile.PlayerId,
                RequesterId = requesterID
            };

            AcceptClanRequest request = new AcceptClanRequest(parameters, callback);

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        /// <summary>
        /// Like AcceptJoinRequest, this sends the request and changes nothing locally; its
        /// parameters carry no clan ID.
        /// </summary>
        public void DeclineJoinRequest(string requesterID, Action<Response> callback)
        {
            DeclineClanRequest.Params parameters = new DeclineClanRequest.Params()
            {
                ClanMemberId = PlayerManagement.CurrentPlayer.Profile.PlayerId,
                RequesterId = requesterID
            };

            DeclineClanRequest request = new DeclineClanRequest(parameters, callback);

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        /// <summary>
        /// The target must be a member, since its current role is read before sending. The old role
        /// is captured so analytics can log old and new.
        /// </summary>
        public void ChangeMemberRoleRequest(string targetID, Role newRole, Action<Response> callback)
        {
            ClanMember target = GetMemberByID(targetID);
            Role oldRole = target.Role;

            ChangeMemberRoleRequest.Params parameters = new ChangeMemberRoleRequest.Params()
            {
                TargetID = targetID,
                RequesterID = PlayerManagement.CurrentPlayer.Profile.PlayerId,
                Role = (int)newRole
            };

            ChangeMemberRoleRequest request = new ChangeMemberRoleRequest(parameters, result =>
            {
                if (result.IsSuccess)
                {
                    var endResult = (result as ResponseSuccess).ModelData as ChangeMemberRoleResponse;
                    Debug.Assert(endResult != null, "End result data is not valid!");

                    // The server returns the affected members; each record is replaced, which
                    // moves it to the end of Members.
                    foreach (var member in endResult.ClanMembers)
                    {
                        ChangeMemberRole(member);
                    }

                    MembersUpdated?.Invoke();

                    MonoSingleton<HopeAnalytics>.Instance.Clan.LogRoleChanged(Data, oldRole, newRole, targetID);
                }

                callback?.Invoke(result);
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        /// <summary>
        /// On success removes the kicked member locally and stores a kick cooldown on the current
        /// player's profile.
        /// </summary>
        public void KickPlayer(string targetID, Action<Response> callback)
        {
            KickMemberRequest.Params parameters = new KickMemberRequest.Params()
            {
                TargetID = targetID,
                RequesterID = PlayerManagement.CurrentPlayer.Profile.PlayerId
            };

            KickMemberRequest request = new KickMemberRequest(parameters, result =>
            {
                if (result.IsSuccess)
                {
                    var endResult = (result as ResponseSuccess).ModelData as KickMemberResponse;
                    Debug.Assert(endResult != null, "End result data is not valid!");

                    RemoveMember(endResult.KickUser.PlayerId);
                    MembersUpdated?.Invoke();

                    // Server time is used instead of the device clock. With a configured cooldown
                    // of 60 minutes, the stored timestamp is one hour after that server time.
                    DateTime kickTimeStamp = TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
                    TimeSpan kickCoolDown = TimeSpan.FromMinutes(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.KickOutClanCooldown);
                    kickTimeStamp += kickCoolDown;

                    PlayerManagement.CurrentPlayer.Profile.SetClanKickTimeStamp(kickTimeStamp);

                    MonoSingleton<HopeAnalytics>.Instance.Clan.LogGetKicked(Data.ID, targetID);
                }

                callback?.Invoke(result);
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        /// <summary>
        /// Only for the player's own clan, as the assert expects. On success the server's returned
        /// clan record is copied into Data through UpdateInfo.
        /// </summary>
        public void Edit(string description, ClanBadgeData badge, string country, long pvpRatingRequired, ClanType type, Action<Response> callback)
        {
            Debug.Assert(this == Singleton<ClanSystem>.Instance.PlayerClan,
                "Editing non-player clan!");

            ClanEdit.Params parameters = new ClanEdit.Params()
            {
                PlayerID = PlayerManagement.CurrentPlayer.Profile.PlayerId,
                ClanID = Data.ID,
                ClanDescription = description,
                ClanBadge = badge,
                ClanCountry = country,
                ClanPvpRatingRequired = pvpRatingRequired,
                ClanType = type,
            };

            ClanEdit request = new ClanEdit(parameters, result =>
            {
                if (result.IsSuccess)
                {
                    var endResult = (result as ResponseSuccess).ModelData as ClanEditResult;
                    Debug.Assert(endResult != null, "End result data is not valid!");
                    Data.UpdateInfo(endResult.Clan);
                    ClanDataUpdated?.Invoke();
                }

                callback?.Invoke(result);
            });

            MonoSingleton<BackendService>.Instance.SendRequest(request);
        }

        /// <summary>
        /// Returns null for an ID that is not a member; a null ID makes the dictionary throw
        /// ArgumentNullException.
        /// </summary>
        public ClanMember GetMemberByID(string playerID)
        {
            ClanMember member = null;
            membersLookup.TryGetValue(playerID, out member);

            return member;
        }

        /// <summary>
        /// Debug.Assert only logs, so the result can still be null when the local player is not
        /// listed.
        /// </summary>
        public ClanMember GetCurrentPlayerClanMember()
        {
            ClanMember member = GetMemberByID(PlayerManagement.CurrentPlayer.Profile.PlayerId);
            Debug.Assert(member != null, "Cannot find clan member for current player, player ID: " + PlayerManagement.CurrentPlayer.Profile.PlayerId);
            return member;
        }

        public int GetOnlinePlayersCount()
        {
            int count = 0;
            for (int i = 0; i < Members.Count; i++)
            {
                if (Members[i].IsOnline)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Weighted clan rating built from member ratings sorted high to low. Each ClanStrength
        /// tier applies its Value to ranks up to its MemberRank, and the code moves to the next
        /// tier once the rank passes the current tier's bound. Example: tiers (3, 1.0) and (10,
        /// 0.5) with ratings 1000, 900, 800, 700 give 1000+900+800+350 = 3050. With no members the
        /// result is 0.
        /// </summary>
        public int GetClanPvpRating()
        {
            int index = 0;
            float strength = 0;
            ClanMember[] members = Members.OrderByDescending(o => o.Data.PvpRating).ToArray();
            ClanStrengthData[] rewardData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.ClanStrength;
            ClanStrengthData modifier = rewardData[index];

            for (int i = 0; i < members.Length; i++)
            {
                int rank = i + 1;

                // At most one tier is advanced per member, so the tiers are expected to be in
                // ascending MemberRank order.
                if (rank > modifier.MemberRank)
                {
                    index++;

                    if (index < rewardData.Length)
                    {
                        modifier = rewardData[index];
                    }
                    else
                    {
                        // When tiers run out, the last tier's Value keeps applying to the
                        // remaining members.
                        Debug.Assert(false, "MemberRank in ClanStrengthData not match with member count of the clan");
                    }
                }

                strength += members[i].Data.PvpRating * modifier.Value;
            }

            // The fractional sum is rounded up, so 3050.2 becomes 3051.
            return Mathf.CeilToInt(strength);
        }

        public int GetCardRequestCount()
        {
            int count = 0;

            foreach (ClanMember member in Members)
            {
                if (member.HasCardRequest())
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Same filter as GetCardRequestCount, returned as a new list in Members order.
        /// </summary>
        public List<ClanMember> GetClanMemberCardRequests()
        {
            List<ClanMember> requests = new List<ClanMember>();

            foreach (ClanMember member in Members)
            {
                if (member.HasCardRequest())
                {
                    requests.Add(member);
                }
            }

            return requests;
        }

        /// <summary>
        /// Returns a new list of requests not yet marked done; it is empty when the dictionary was
        /// never created.
        /// </summary>
        public List<JoinRequestEvent> GetActiveJoinClanRequests()
        {
            List<JoinRequestEvent> activeEvents = new List<JoinRequestEvent>();

            if (activeJoinRequestEvents != null)
            {
                foreach (var ev in activeJoinRequestEvents)
                {
                    if (!ev.Value.IsDone)
                    {
                        activeEvents.Add(ev.Value);
                    }
                }
            }

            return activeEvents;
        }

        /// <summary>
        /// Applies one server chat event to local state. Returns false only for an Offline event
        /// from an unknown player; every other type, including ones not listed, returns true.
        /// Explicit casts throw InvalidCastException if the event class does not match its type,
        /// while the as-casts yield null, which the helpers' asserts report.
        /// </summary>
        public bool OnChatMessage(ChatEvent chatMessage)
        {
            switch (chatMessage.EventType)
            {
                case ChatEvent.Type.JoinRequest:

                    JoinRequestEvent joinRequest = (JoinRequestEvent)chatMessage;
                    // These handlers let accept or decline from this client mark the event done
                    // and remove it from chat history.
                    joinRequest.Accepted += OnJoinRequestAccepted;
                    joinRequest.Declined += OnJoinRequestDeclined;
                    // Dictionary.Add throws ArgumentException if this requester already has an
                    // entry; entries are removed only by ResetJoinRequest.
                    activeJoinRequestEvents.Add(joinRequest.Member.PlayerID, joinRequest);

                    // Only members whose role allows accepting requests get the notification.
                    if (GetCurrentPlayerClanMember().CanAcceptJoinRequest())
                    {
                        MonoSingleton<InGameNotificationManager>.Instance.EnqueueNotification(new ClanInGameNotificationData(this, chatMessage));
                    }

                    break;
                case ChatEvent.Type.Joined:

                    JoinedEvent joinEvent = (JoinedEvent)chatMessage;
                    Debug.Assert(joinEvent != null && joinEvent.ClanMemberData != null, "Data is not in ClanMemberData format!");
                    Debug.Assert(!membersLookup.ContainsKey(joinEvent.ClanMemberData.PlayerID),
                        "PlayerID is already member of this clan!");

                    AddMember(joinEvent.ClanMemberData);
                    MembersUpdated?.Invoke();

                    // Joining ends any pending request from the same player.
                    ResetJoinRequest(joinEvent.ClanMemberData.PlayerID);
                    break;

                case ChatEvent.Type.RequestCancel:

                    // For a cancel, the owner of the event is the requester.
                    ResetJoinRequest(chatMessage.OwnerID);
                    break;
                case ChatEvent.Type.RequestDecline:

                    DeclinedEvent declinedEvent = (DeclinedEvent)chatMessage;
                    ResetJoinRequest(declinedEvent.DeclinedPlayerID);
                    // A decline event is also removed from the server-side history.
                    RemoveChatEventFromHistory(chatMessage);
                    break;
                case ChatEvent.Type.Left:
                    Debug.Assert(membersLookup.ContainsKey(chatMessage.OwnerID),
                        "PlayerID is not a member of this clan!");

                    RemoveMember(chatMessage.OwnerID);
                    MembersUpdated?.Invoke();
                    break;
                case ChatEvent.Type.Edit:
                    Debug.Assert(membersLookup.ContainsKey(chatMessage.OwnerID),
                        "PlayerID is not a member of this clan!");
                    Data.UpdateInfo(((EditEvent)chatMessage).ClanData);
                    ClanDataUpdated?.Invoke();
                    break;
                case ChatEvent.Type.Kicked:

                    KickEvent kickEvent = (KickEvent)chatMessage;
                    OnKicked(kickEvent);
                    break;
                case ChatEvent.Type.Promoted:
                    Debug.Assert(membersLookup.ContainsKey(chatMessage.OwnerID),
                        "PlayerID is not member of this clan!");

                    ChangedMemberRoleEvent promotedEvent = (ChangedMemberRoleEvent)chatMessage;
                    UpdateMemberRole(promotedEvent);
                    MembersUpdated?.Invoke();

                    if (promotedEvent.ChangedPlayerID == PlayerManagement.CurrentPlayer.Profile.PlayerId)
                    {
                        MonoSingleton<InGameNotificationManager>.Instance.EnqueueNotification(new ClanInGameNotificationData(this, promotedEvent));
                    }
                    break;
                case ChatEvent.Type.Online:
                    Debug.Assert(membersLookup.ContainsKey(chatMessage.OwnerID),
                        "PlayerID is not member of this clan!");

                    membersLookup[chatMessage.OwnerID].SetOnlineStatus(true);
                    OnlineStatusChanged?.Invoke();
                    break;
                case ChatEvent.Type.Offline:
                    // Unlike the other member events, Offline tolerates unknown IDs and reports
                    // them through the false return.
                    if (membersLookup.ContainsKey(chatMessage.OwnerID))
                    {
                        membersLookup[chatMessage.OwnerID].SetOnlineStatus(false);
                        OnlineStatusChanged?.Invoke();
                    }
                    else
                    {
                        return false;
                    }

                    break;
                case ChatEvent.Type.DonationRequest:
                    Debug.Assert(membersLookup.ContainsKey(chatMessage.OwnerID),
                        "PlayerID is not a member of this clan!");

                    UpdateDonationRequest(chatMessage as DonationRequestEvent);
                    break;
                case ChatEvent.Type.DonationReceived:
                    Debug.Assert(membersLookup.ContainsKey(chatMessage.OwnerID),
                        "PlayerID is not a member of this clan!");

                    UpdateDonationReceived(chatMessage as DonationReceivedEvent);
                    break;
                case ChatEvent.Type.CardClaim:
                    Debug.Assert(membersLookup.ContainsKey(chatMessage.OwnerID),
                        "PlayerID is not a member of this clan!");

                    UpdateDonationClaimed(chatMessage as DonationClaimEvent);
                    break;
                case ChatEvent.Type.ChangedName:
                    Debug.Assert(membersLookup.ContainsKey(chatMessage.OwnerID),
                        "PlayerID is not a member of this clan!");

                    UpdateMemberName(chatMessage as ChangedNameEvent);
                    break;
                case ChatEvent.Type.UpdatedPVPRating:
                    Debug.Assert(membersLookup.ContainsKey(chatMessage.OwnerID),
                        "PlayerID is not a member of this clan!");

                    UpdateMemberPVPRating(chatMessage as UpdatePVPRatingEvent);
                    break;
                // Tournament events are not checked against membership.
                case ChatEvent.Type.TournamentRegistered:
                    OnRegisteredTournament(chatMessage as TournamentRegisterEvent);
                    break;
                case ChatEvent.Type.TournamentUnregistered:
                    OnUnregisteredTournament(chatMessage as TournamentUnregisterEvent);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Public entry for removing a chat event, limited to JoinRequest events by the assert.
        /// </summary>
        public void RemoveJoinRequestFromHistory(ChatEvent chatEvent)
        {
            Debug.Assert(chatEvent.EventType == ChatEvent.Type.JoinRequest,
                        "ChatEvent should be only JoinRequest type!!!");

            RemoveChatEventFromHistory(chatEvent);
        }

        /// <summary>
        /// Marking done hides the event from GetActiveJoinClanRequests; it stays in the dictionary
        /// until ResetJoinRequest.
        /// </summary>
        private void OnJoinRequestAccepted(JoinRequestEvent joinRequest)
        {
            joinRequest.MarkDone();

            MonoSingleton<HopeAnalytics>.Instance.Clan.LogJoinClanAccepted(Data, joinRequest);
            RemoveChatEventFromHistory(joinRequest);
        }

        private void OnJoinRequestDeclined(JoinRequestEvent joinRequest)
        {
            joinRequest.MarkDone();

            MonoSingleton<HopeAnalytics>.Instance.Clan.LogJoinClanRejected(Data, joinRequest);
            RemoveChatEventFromHistory(joinRequest);
        }

        /// <summary>
        /// Registering sets the tournament and clears any force-ended ID. Tournament notifications
        /// are refreshed before ClanDataUpdated is raised.
        /// </summary>
        private void OnRegisteredTournament(TournamentRegisterEvent registerEvent)
        {
            Debug.Assert(registerEvent != null, "Invalid request event!");

            Data.SetTournamentID(registerEvent.TournamentID);
            Data.SetForceEndedTournamentID(string.Empty);

            TournamentManager.NotificationManager.UpdateTournamentNotification();

            ClanDataUpdated?.Invoke();
        }

        /// <summary>
        /// Acts only when the event's ID matches the clan's current tournament, which is then moved
        /// into ForceEndedTournamentID. On a mismatch the clan is expected to have no tournament at
        /// all.
        /// </summary>
        private void OnUnregisteredTournament(TournamentUnregisterEvent unregisterEvent)
        {
            Debug.Assert(unregisterEvent != null, "Invalid request event!");

            if (Data.TournamentID == unregisterEvent.TournamentID)
            {
                Data.SetTournamentID(string.Empty);
                Data.SetForceEndedTournamentID(unregisterEvent.TournamentID);

                TournamentManager.NotificationManager.UpdateTournamentNotification();

                ClanDataUpdated?.Invoke();
            }
            else
            {
                Debug.Assert(string.IsNullOrEmpty(Data.TournamentID),
                    "Unregister tournament ID not match with clan tournament ID");
            }
        }

        /// <summary>
        /// Both collections are rebuilt from Data.MembersData; duplicate player IDs there make
        /// AddMember throw ArgumentException.
        /// </summary>
        private void PopulateClanMembers()
        {
            Members = new List<ClanMember>(Data.MembersData.Count);
            membersLookup = new Dictionary<string, ClanMember>(Data.MembersData.Count);

            for (int i = 0; i < Data.MembersData.Count; i++)
            {
                AddMember(Data.MembersData[i]);
            }
        }

        /// <summary>
        /// The assert only logs; an unknown ID then makes the indexer throw KeyNotFoundException.
        /// </summary>
        private void RemoveMember(string playerID)
        {
            Debug.Assert(membersLookup.ContainsKey(playerID),
                "PlayerID is not member of this clan!");
            ClanMember member = membersLookup[playerID];
            Members.Remove(member);
            membersLookup.Remove(playerID);
        }

        /// <summary>
        /// A new ClanMember is created from the data and appended; a duplicate player ID throws in
        /// Dictionary.Add.
        /// </summary>
        private void AddMember(ClanMemberData data)
        {
            var member = ClanMember.Create(data);
            Members.Add(member);
            membersLookup.Add(member.Data.PlayerID, member);
        }

        private void UpdateDonationRequest(DonationRequestEvent requestEvent)
        {
            Debug.Assert(requestEvent != null, "Invalid request event!");
            ClanMember member = GetMemberByID(requestEvent.OwnerID);

            member.UpdateDonationRequestInfo(requestEvent);
        }

        private void UpdateDonationReceived(DonationReceivedEvent receivedEvent)
        {
            Debug.Assert(receivedEvent != null, "Invalid request event!");
            // Received donations are applied to the member who requested them, found by
            // RequesterID instead of OwnerID.
            ClanMember member = GetMemberByID(receivedEvent.RequesterID);

            member.UpdateReceivedDonations(receivedEvent);
        }

        private void UpdateDonationClaimed(DonationClaimEvent claimEvent)
        {
            Debug.Assert(claimEvent != null, "Invalid request event!");
            ClanMember member = GetMemberByID(claimEvent.OwnerID);

            // A claim clears the claimer's requested-card data; no event is raised.
            member.Data.DonationRequest.ClearRequestedCardData();
        }

        private void UpdateMemberName(ChangedNameEvent renameEvent)
        {
            Debug.Assert(renameEvent != null, "Invalid request event!");
            ClanMember member = GetMemberByID(renameEvent.OwnerID);

            member.Data.UpdateName(renameEvent.NewName);

            MembersUpdated?.Invoke();
        }

        /// <summary>
        /// The role is written on the existing data, then the member is removed and re-added, which
        /// creates a fresh ClanMember and moves it to the end of Members.
        /// </summary>
        private void UpdateMemberRole(ChangedMemberRoleEvent roleEvent)
        {
            Debug.Assert(roleEvent != null, "Invalid role event!");

            ClanMember member = GetMemberByID(roleEvent.ChangedPlayerID);
            ClanMemberData data = member.Data;

            Debug.Assert(data.Role != roleEvent.Role,
                        "Role should not be the same after promote/demote");

            data.Role = roleEvent.Role;

            RemoveMember(roleEvent.ChangedPlayerID);
            AddMember(data);
        }

        /// <summary>
        /// Replaces a member's record with server-supplied data; the player must already be a
        /// member.
        /// </summary>
        private void ChangeMemberRole(ClanMemberData newData)
        {
            RemoveMember(newData.PlayerID);
            AddMember(newData);
        }

        private void UpdateMemberPVPRating(UpdatePVPRatingEvent pvpRatingEvent)
        {
            Debug.Assert(pvpRatingEvent != null, "Invalid request event!");
            ClanMember member = GetMemberByID(pvpRatingEvent.OwnerID);

            member.Data.UpdateRating(pvpRatingEvent.UpdatedPVPRating);

            MembersUpdated?.Invoke();
        }

        /// <summary>
        /// Does nothing when the player has no stored request; otherwise marks it done and drops
        /// it.
        /// </summary>
        private void ResetJoinRequest(string playerID)
        {
            if (activeJoinRequestEvents.TryGetValue(playerID, out var joinRequest))
            {
                joinRequest.MarkDone();
                activeJoinRequestEvents.Remove(playerID);
            }
        }

        /// <summary>
        /// Sent with a null callback, so the result is not observed and local state is not changed
        /// here.
        /// </summary>
        private void RemoveChatEventFromHistory(ChatEvent chatEvent)
        {
            MonoSingleton<BackendService>.Instance.SendRequest(new RemoveActivityMessage(Data.ID, chatEvent.MessageID, null));
        }
    }
}
