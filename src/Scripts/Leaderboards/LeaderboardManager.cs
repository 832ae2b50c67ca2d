/*
 * Fetches leaderboard pages from the backend and hands them to listeners through DataUpdated.
 * SendRequestByType either replays rows cached for the type, or builds a fresh request from
 * requestLookup and sends it. Each request's callback goes to LeaderboardRequestResponseHandler.
 * That handler shows an error dialog on failure; on success it reads the rows and type from the
 * response model and passes them to UpdateData to cache and dispatch. ClearData empties the cache,
 * so the next call fetches again.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.SocialMedia;
using TaltaTix.Utilities;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;

namespace TaltaTix.Hope.Leaderboard
{
    public class LeaderboardManager : Singleton<LeaderboardManager>
    {
        /// <summary>
        /// Raised with the rows and the type they belong to, both for cached replays and for new
        /// responses.
        /// </summary>
        public Action<BaseLeaderboardItemData[], LeaderboardType> DataUpdated;
        /// <summary>
        /// Keyed with LeaderboardTypeComparer, so any LeaderboardType with the same tab and data
        /// type finds its factory.
        /// </summary>
        private Dictionary<LeaderboardType, Func<GameRequest>> requestLookup;

        /// <summary>
        /// Every request built here asks for positions 0 to 100.
        /// </summary>
        const int requestInitialPosition = 0;
        const int requestLastPosition = 100;

        private readonly LeaderboardType pvpDefaultSetting = new LeaderboardType(LeaderboardTabType.PVP, LeaderboardDataType.Player);
        private readonly LeaderboardType tournamentDefaultSetting = new LeaderboardType(LeaderboardTabType.Tournament, LeaderboardDataType.Player);

        /// <summary>
        /// Uses the default comparer, so entries are found by LeaderboardType reference, not by tab
        /// and data type.
        /// </summary>
        Dictionary<LeaderboardType, BaseLeaderboardItemData[]> leaderboardData = new Dictionary<LeaderboardType, BaseLeaderboardItemData[]>();

        /// <summary>
        /// Each factory builds a new request on every call, so values such as the current player ID
        /// are read at send time. Returning a request subclass still fits Func&lt;GameRequest&gt;.
        /// </summary>
        public LeaderboardManager()
        {
            requestLookup = new Dictionary<LeaderboardType, Func<GameRequest>>(new LeaderboardTypeComparer())
            {
                {
                    new LeaderboardType(LeaderboardTabType.PVP, LeaderboardDataType.Player), RequestGlobalPVPLeaderboard
                },
                {
                    new LeaderboardType(LeaderboardTabType.PVP, LeaderboardDataType.Clan), RequestGlobalPVPClanLeaderboard
                },
                 {
                    new LeaderboardType(LeaderboardTabType.Tournament, LeaderboardDataType.Player), RequestSeasonalTournamentLeaderboard
                },
                {
                    new LeaderboardType(LeaderboardTabType.Tournament, LeaderboardDataType.Clan), RequestSeasonalTournamentClanLeaderboard
                },
            };
        }

        /// <summary>
        /// Both tabs default to their player leaderboard; any other tab gives null.
        /// </summary>
        public LeaderboardType GetLeaderboardTypeByTabType(LeaderboardTabType tabType)
        {
            LeaderboardType defaultLeaderboardType = null;
            if (tabType == LeaderboardTabType.PVP)
            {
                defaultLeaderboardType = pvpDefaultSetting;
            }
            else if (tabType == LeaderboardTabType.Tournament)
            {
                defaultLeaderboardType = tournamentDefaultSetting;
            }

            return defaultLeaderboardType;
        }

        /// <summary>
        /// Returns true only when a request was sent. A cache hit fires DataUpdated at once and
        /// returns false, and so does a type with no factory.
        /// </summary>
        public bool SendRequestByType(LeaderboardType type)
        {
            if (leaderboardData.ContainsKey(type))
            {
                DataUpdated?.Invoke(leaderboardData[type], type);
            }
            else if (requestLookup.ContainsKey(type))
            {
                var request = requestLookup[type]();
                BackendService.Instance.SendRequest(request);
                return true;
            }
            return false;
        }

        public void ClearData()
        {
            leaderboardData.Clear();
        }

        public void GetFriendsLeaderboard(List<SocialMediaUser> facebookFriends)
        {
            // A set, so a friend listed twice is sent once.
            HashSet<string> facebookFriendsIDs = new HashSet<string>();
            for (int i = 0; i < facebookFriends.Count; i++) 
            {
                facebookFriendsIDs.Add(facebookFriends[i].ID);
            }

            var request = RequestFriendsLeaderboard(facebookFriendsIDs);
            // Replies come back through the same handler as the other leaderboards.
            BackendService.Instance.SendRequest(request);
        }

        private GetFriendLeaderboard RequestFriendsLeaderboard(HashSet<string> facebookFriendsIDs)
        {
            // Without a Facebook ID, no request is built and null is returned.
            if (CurrentPlayer.Profile.FacebookID != null)
            {
                GetFriendLeaderboard.Params friendArgs = new GetFriendLeaderboard.Params
                {
                    PlayerID = CurrentPlayer.Profile.PlayerId,
                    FacebookID = CurrentPlayer.Profile.FacebookID,
                    FriendsIDs = facebookFriendsIDs
                };

                var friendRequest = new GetFriendLeaderboard(friendArgs, 
                response =>
                {
                    LeaderboardRequestResponseHandler(response, LeaderboardDataType.Player);
                });

                return friendRequest;
            }

            return null;
        }

        private GetGlobalLeaderboard RequestGlobalPVPLeaderboard()
        {
            GetGlobalLeaderboard.Params args = new GetGlobalLeaderboard.Params
            {
                PlayerId = CurrentPlayer.Profile.PlayerId,
                InitialPosition = requestInitialPosition,
                LastPosition = requestLastPosition
            };

            var request = new GetGlobalLeaderboard(args, 
                response =>
                {
                    LeaderboardRequestResponseHandler(response, LeaderboardDataType.Player);
                });

            return request;
        }

        private GetClanStrengthLeaderboardRequest RequestGlobalPVPClanLeaderboard()
        {
            // Clan requests send only the rank window, no player ID.
            GetClanStrengthLeaderboardRequest.Params args = new GetClanStrengthLeaderboardRequest.Params
            {
                InitialPosition = requestInitialPosition,
                LastPosition = requestLastPosition
            };

            var request = new GetClanStrengthLeaderboardRequest(args, 
                response =>
                {
                    LeaderboardRequestResponseHandler(response, LeaderboardDataType.Clan);
                });

            return request;
        }

        private GetSeasonalPlayerScoreLeaderboardRequest RequestSeasonalTournamentLeaderboard()
        {
            GetSeasonalPlayerScoreLeaderboardRequest.Params args = new GetSeasonalPlayerScoreLeaderboardRequest.Params
            {
                InitialPosition = requestInitialPosition,
                LastPosition = requestLastPosition
            };

            var request = new GetSeasonalPlayerScoreLeaderboardRequest(args, response =>
            {
                LeaderboardRequestResponseHandler(response, LeaderboardDataType.Player);
            });

            return request;
        }

        private GetSeasonalClanScoreLeaderboardRequest RequestSeasonalTournamentClanLeaderboard()
        {
            var clanArgs = new BaseClanScoreLeaderboardRequest.Params
            {
                InitialPosition = requestInitialPosition,
                LastPosition = requestLastPosition
            };

            var request = new GetSeasonalClanScoreLeaderboardRequest(clanArgs, response =>
            {
                LeaderboardRequestResponseHandler(response, LeaderboardDataType.Clan);
            });

            return request;
        }

        private GetLocalLeaderboard RequestLocalPVPLeaderboard()
        {
            // The region comes from the current player's profile.
            GetLocalLeaderboard.Params args = new GetLocalLeaderboard.Params
            {
                PlayerId = CurrentPlayer.Profile.PlayerId,
                InitialPosition = requestInitialPosition,
                LastPosition = requestLastPosition,
                Region = CurrentPlayer.Profile.Region,
            };

            var request = new GetLocalLeaderboard(args,
                response =>
                {
                    LeaderboardRequestResponseHandler(response, LeaderboardDataType.Player);
                });

            return request;
        }

        /// <summary>
        /// On failure, the status code goes in the dialog title and the exception message in the
        /// body. On success, the model's own GetLeaderboardType decides which type the rows are
        /// cached and reported under.
        /// </summary>
        private void LeaderboardRequestResponseHandler(Response response, LeaderboardDataType dataType)
        {
            if (!response.IsSuccess)
            {
                var error = (ResponseError)response;
                HopeDialogHelper.ShowMessage(string.Format("Error:{0}", error.StatusCode), error.ExceptionMessage);
            }
            else
            {
                var successResponse = (ResponseSuccess)response;
                // Every reply model derives from BaseLeaderboardResponse, so each is read the same
                // way through its overrides.
                var leaderboardResponse = successResponse.ModelData as BaseLeaderboardResponse;

                UpdateData(leaderboardResponse.GetLeaderboardDatas(), leaderboardResponse.GetLeaderboardType());
            }
        }

        /// <summary>
        /// A null type skips caching, but listeners are still notified.
        /// </summary>
        private void UpdateData(BaseLeaderboardItemData[] data, LeaderboardType type)
        {
            if (type != null)
            {
                leaderboardData[type] = data;
            }

            DataUpdated?.Invoke(data, type);
        }
    }
}
