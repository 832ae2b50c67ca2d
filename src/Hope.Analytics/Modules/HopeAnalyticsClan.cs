/*
 * Builds analytics events for clan activity and sends each one to the shared AnalyticsManager
 * under a fixed event name. Every public method runs its work inside SafeInvoke.Invoke, fills a
 * new string-keyed parameter dictionary and calls LogEvent once. The clan ID key comes from
 * ToLowerFirstCharacter on "ClanID", while the other keys are literal. Events that report clan
 * composition count roles with GetRoleCountDict and write them with AddRoleCountParameters. Before
 * writing, they adjust the counts so the logged numbers describe the clan with the reported change
 * applied, while the passed ClanData itself is read unchanged.
 */
using System.Collections.Generic;
using System.Linq;

using TaltaTix.Analytics;
using TaltaTix.Hope.Clans;
using TaltaTix.Utilities;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Utilities;
using TaltaTix.Hope.Clans.Donation.Requests;

namespace TaltaTix.Hope.Analytics.Modules
{
    public class HopeAnalyticsClan : BaseHopeAnalyticsModule
    {
        /// <summary>
        /// The current player's ID is recorded as the clan leader, the clan type enum name is
        /// upper-cased, and the caller's softCurrency argument is logged as prevSoftCurrency
        /// without change.
        /// </summary>
        public void LogClanCreated(ClanData clan, long softCurrency)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clan.ID},
                    {"clanLeaderID", CurrentPlayer.Profile.PlayerId},
                    {"clanType", clan.Type.ToString().ToUpperInvariant()},
                    {"clanRequiredPVPRating", clan.PvpRatingRequired},
                    {"clanCountry", clan.Country},
                    {"prevSoftCurrency", softCurrency}
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("clanCreated", parameters);
            });
        }

        public void LogJoinClanRequested(string clanID)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID}
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("clanJoinRequested", parameters);
            });
        }

        /// <summary>
        /// The member count is the clan's present count with no adjustment, and the respondent is
        /// the current player.
        /// </summary>
        public void LogJoinClanRejected(ClanData clan, JoinRequestEvent request)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clan.ID},
                    {"clanMemberCount", clan.MembersData.Count},
                    {"requesterID", request.Member.PlayerID},
                    {"respondentID", CurrentPlayer.Profile.PlayerId}
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("clanJoinRejected", parameters);
            });
        }

        public void LogJoinClanAccepted(ClanData clan, JoinRequestEvent request)
        {   
            SafeInvoke.Invoke(() =>
            {
                // First() throws when no member holds Role.Leader, so in that case LogEvent is
                // never reached and no event is sent.
                ClanMemberData leader = GetMemberByRoles(clan, Role.Leader).First();
                Dictionary<Role, int> roleCount = GetRoleCountDict(clan);
                // The requester is counted as one extra Member, and the total is raised by one
                // below. For example, a clan of 10 with 6 Members logs clanMemberCount 11 and
                // clanRoleMemberCount 7, which matches a ClanData that does not yet list the
                // requester.
                roleCount[Role.Member]++;

                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clan.ID},
                    {"requesterID", request.Member.PlayerID},
                    {"respondentID", CurrentPlayer.Profile.PlayerId},
                    {"clanMemberCount", clan.MembersData.Count + 1},
                    {"clanLeaderID", leader.PlayerID},
                };

                AddRoleCountParameters(roleCount, parameters);

                Singleton<AnalyticsManager>.Instance.LogEvent("clanJoinAccepted", parameters);
            });
        }

        public void LogRoleChanged(ClanData clan, Role oldRole, Role newRole, string targetPlayerID)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<Role, int> roleCount = GetRoleCountDict(clan);
                // Moves one count from oldRole to newRole, e.g. Elder to CoLeader with 3 Elders
                // and 1 CoLeader logs 2 and 2. Only Member, Elder and CoLeader are keys, so a
                // Leader role on either side makes the indexer throw KeyNotFoundException and no
                // event is sent.
                roleCount[oldRole]--;
                roleCount[newRole]++;

                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clan.ID},
                    {"playerID", targetPlayerID},
                    {"clanOldRole", oldRole},
                    {"clanRole", newRole},
                    {"clanMemberCount", clan.MembersData.Count}
                };

                AddRoleCountParameters(roleCount, parameters);

                Singleton<AnalyticsManager>.Instance.LogEvent("clanRoleChanged", parameters);
            });
        }
        

        public void LogLeaveClan(string clanID)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID}
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("clanMemberLeave", parameters);
            });
        }

        public void LogGetKicked(string clanID, string kickedPlayer)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID},
                    {"playerID", kickedPlayer}
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("clanMemberKicked", parameters);
            });
        }

        public void LogAccessChat(string clanID)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID}
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("clanAccessChat", parameters);
            });
        }

        public void LogLeaveChat(string clanID)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID}
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("clanLeaveChat", parameters);
            });
        }

        public void LogSendMessage(string clanID)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID}
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("clanChatMessage", parameters);
            });
        }

        public void LogFriendlyMatchRequested(string clanID)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID}
                };
                
                Singleton<AnalyticsManager>.Instance.LogEvent("clanFriendlyMatchRequested", parameters);
            });
        }
        
        public void LogFriendlyMatchCancelled(string clanID)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID}
                };
                
                Singleton<AnalyticsManager>.Instance.LogEvent("clanFriendlyMatchCancelled", parameters);
            });
        }
        
        public void LogFriendlyMatchTimeout(string clanID)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID}
                };
                
                Singleton<AnalyticsManager>.Instance.LogEvent("clanFriendlyMatchTimeout", parameters);
            });
        }
        
        public void LogFriendlyMatchAccepted(string clanID, string requesterID)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID},
                    {"requesterID", requesterID},
                    {"respondentID", CurrentPlayer.Profile.PlayerId}
                };
                
                Singleton<AnalyticsManager>.Instance.LogEvent("clanFriendlyMatchAccepted", parameters);
            });
        }
        
        public void LogCardRequested(string clanID, string cardID, Rarity cardRarity, int requestedAmount)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID},
                    {"cardID", cardID},
                    {"cardRarity", cardRarity.Value.ToUpperInvariant()}, 
                    {"cardAmount", requestedAmount}
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("clanCardRequested", parameters);
            });
        }

        public void LogCardDonated(string clanID, long prevSoftCurrency, SendCardDonationResponse donationResult)
        {
            SafeInvoke.Invoke(() =>
            {
                // Counts are read from the requester's donation request as returned in the
                // donation response.
                int receivedCards = donationResult.RequesterClanMemberData.DonationRequest.GetTotalCardReceivedAmount();
                int maxAmount = donationResult.RequesterClanMemberData.DonationRequest.CardRequestAmount;
                // One is added to the difference, so CardRequestAmount 10 with a received total of
                // 4 logs 7.
                int remainAmount = maxAmount - receivedCards + 1;
                
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID},
                    {"requesterID", donationResult.RequesterClanMemberData.PlayerID},
                    {"cardID", donationResult.DonatedCard.GameDataID},
                    {"clanDonateCardRemain", remainAmount},
                    {"clanDonorCardDuplicate", donationResult.DonatedCard.Amount + 1},
                    {"clanDonateCardFull", donationResult.RequesterClanMemberData.DonationRequest.IsCardRequestComplete()},
                    {"softCurrencyChange", donationResult.User.SoftCurrency - prevSoftCurrency}
                };
                
                Singleton<AnalyticsManager>.Instance.LogEvent("clanCardDonated", parameters);
            });
        }

        public void LogCardDonationTimeout(string clanID, PlayerCard card, int requestedAmount, int recievedAmount)
        {
            SafeInvoke.Invoke(() =>
            {
                // A plain difference with no adjustment, unlike LogCardDonated, so 10 requested
                // and 6 received logs 4.
                int remainAmount = requestedAmount - recievedAmount;
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID},
                    {"cardID", card.GameDataID},
                    {"cardRarity", card.GetItemRarity().Value.ToUpperInvariant()},
                    {"cardAmount", requestedAmount},
                    {"clanDonateCardRemain", remainAmount},
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("clanCardTimeout", parameters);
            });
        }
        
        public void LogClanDeleted(string clanID)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"ClanID".ToLowerFirstCharacter(), clanID}
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("clanDeleted", parameters);
            });
        }

        /// <summary>
        /// Writes exactly three counts, with Leader left out. Dictionary.Add throws on an existing
        /// key, so this may run only once per parameter dictionary, and roleCountDict must hold all
        /// three roles, as GetRoleCountDict guarantees.
        /// </summary>
        private void AddRoleCountParameters(Dictionary<Role, int> roleCountDict, Dictionary<string, object> parameters)
        {
            parameters.Add("clanRoleMemberCount", roleCountDict[Role.Member]);
            parameters.Add("clanRoleElderCount", roleCountDict[Role.Elder]);
            parameters.Add("clanRoleCoLeaderCount", roleCountDict[Role.CoLeader]);
        }

        /// <summary>
        /// Returns exactly the keys Member, Elder and CoLeader, each counted by a separate pass
        /// over MembersData. Members with any other role, such as Leader, are not counted.
        /// </summary>
        private Dictionary<Role, int> GetRoleCountDict(ClanData clan)
        {
            Dictionary<Role, int> roleCount = new Dictionary<Role, int>()
            {
                {Role.Member, GetMemberByRoles(clan, Role.Member).Count()},
                {Role.Elder, GetMemberByRoles(clan, Role.Elder).Count()},
                {Role.CoLeader, GetMemberByRoles(clan, Role.CoLeader).Count()}
            };

            return roleCount;
        }

        private IEnumerable<ClanMemberData> GetMemberByRoles(ClanData clan, Role role)
        {
            // Where is lazy, so the filter runs over MembersData each time the result is
            // enumerated, not once at this call.
            return clan.MembersData.Where(member => member.Role == role);
        }
    }
}
