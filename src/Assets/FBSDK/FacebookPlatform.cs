/*
 * Wraps the Facebook Unity SDK behind ISocialMediaPlatform: start-up, login with read permissions,
 * logout, link sharing, and fetching the signed-in user's first name and friend list. InitSDK must
 * run first, because it creates the lookup tables every other method uses; it then initialises the
 * SDK, or reports at once if the SDK is already initialised. After a login, OnLoginComplete builds
 * the current user once, which starts an asynchronous name query and a friends query. Their
 * results arrive later through SetupUserInfoFinished and FriendInfoReceived. Login and Share each
 * keep one pending callback that is invoked once and then cleared. While the SDK hides the game,
 * Time.timeScale is paused and later restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace TaltaTix.SocialMedia
{
    public class FacebookPlatform : ISocialMediaPlatform
    {
        /// <summary>
        /// Seeds the requested permissions, and is used alone when no extra permission was added.
        /// </summary>
        private static readonly string[] defaultPermission = {"public_profile"};
        private static readonly string profilePicCachePrefix = "FacebookProfile_";
        private const int profilePictHeight = 128;
        private const int profilePicWidth = 128;
        private const double profilePicCacheDuration = 1.0f;
        /// <summary>
        /// Page size passed as the limit parameter of the friends query.
        /// </summary>
        private static readonly int friendLimit = 5000;
        /// <summary>
        /// Null until SetAdditionalPermission runs; once created, the list always starts with the
        /// default permission.
        /// </summary>
        private List<string> customPermission;

        /// <summary>
        /// Maps friend id to FacebookUser, filled by the friends query; a repeated id overwrites
        /// the earlier entry.
        /// </summary>
        private Dictionary<string, FacebookUser> facebookFriendDataLookup;
        /// <summary>
        /// Cache of first names by Facebook id; only successful name queries are stored.
        /// </summary>
        private Dictionary<string, string> facebookNameLookup;
        /// <summary>
        /// Friends from the latest successful friends query, replaced as a whole each time.
        /// </summary>
        private List<SocialMediaUser> currentUserFriendList;
        /// <summary>
        /// Set once per login by SetCurrentFacebookUserInfo and reset by Logout; while it is set,
        /// user info and friends are not fetched again.
        /// </summary>
        private FacebookUser currentUser;
        /// <summary>
        /// One-shot callback that is cleared after it fires, so a new Login replaces any callback
        /// still pending.
        /// </summary>
        private Action<bool> onLoggedIn;
        /// <summary>
        /// One-shot callback that is cleared after it fires, so a new Share replaces any callback
        /// still pending.
        /// </summary>
        private Action<bool> onShared;
        /// <summary>
        /// Time scale saved when the SDK hides the game and put back when the game is shown again.
        /// </summary>
        private float timeScaleBeforeHide = 1f;

        public event Action SetupUserInfoFinished;
        public event Action<FacebookUser[]> FriendInfoReceived;
        public event Action<bool, string> Initialized; // if false, returns an error

        public FacebookPlatform()
        {
        }

        public string GetSocialMediaKey()
        {
            return "facebook_id";
        }

        /// <summary>
        /// Resets all three tables, so calling it again drops any cached friend and name data. When
        /// the SDK is already initialised, OnInitComplete runs at once rather than through FB.Init.
        /// </summary>
        public void InitSDK()
        {
            facebookFriendDataLookup = new Dictionary<string, FacebookUser>(); // this is used to maintain known FP data
            facebookNameLookup = new Dictionary<string, string>();
            currentUserFriendList = new List<SocialMediaUser>(); // this is containing friends that belong to this user

            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                FB.Init(OnInitComplete, OnHideUnity);
            }
            else
            {
                OnInitComplete();
            }
        }

        /// <summary>
        /// Example: a first call with "email" yields public_profile and email. Each later call
        /// appends one more permission, and Login then requests the whole list.
        /// </summary>
        public void SetAdditionalPermission(string facebookPermission)
        {
            if (customPermission == null)
            {
                customPermission = new List<string>();
                customPermission.AddRange(defaultPermission);
            }

            Debug.Assert(!string.IsNullOrEmpty(facebookPermission), "Permission cannot be empty");
            customPermission.Add(facebookPermission);
        }

        /// <summary>
        /// Once init success, call other features of Facebook
        /// </summary>
        private void OnInitComplete()
        {
            // When the SDK already reports a logged-in session, the user info is loaded here
            // before Initialized is raised.
            if (FB.IsInitialized)
            {
                Debug.Log("<color=green>!!! INIT Success !!!</color>");

                // If User already logged in before, just continue
                if (FB.IsLoggedIn) OnLoginComplete(null);

                Initialized?.Invoke(true, "Facebook Initialized succeed.");
            }
            else
            {
                Debug.Log("<color=red>Failed to Initialize the Facebook SDK</color>");
                Initialized?.Invoke(false, "Facebook Initialized failed.");
            }
        }

        private string PrependCachePrefix(string prefix, string subfix)
        {
            return prefix + subfix;
        }

		public void Login(Action<bool> callback)
		{
			// Stored before the branch because both paths end in OnLoginComplete, which invokes
			// the callback and then clears it.
			onLoggedIn = callback;

			if (FB.IsLoggedIn) {
				Debug.Log ("<color=magenta>You're already login</color>");
				OnLoginComplete (null);
			} else {
				FB.LogInWithReadPermissions ((customPermission == null ? defaultPermission : customPermission.ToArray ()), OnLoginWithReadPermissions);
			}
		}

        private void OnLoginWithReadPermissions(ILoginResult result)
        {
            Debug.Assert(result != null, "Something is wrong with result from facebook....");

            OnLoginComplete(result.Error);
        }

        /// <summary>
        /// Handles three outcomes. Logged in builds the user only if none exists yet; not logged in
        /// with no error is treated as a cancel; not logged in with an error is a failure. The
        /// callback gets true only in the first case.
        /// </summary>
        private void OnLoginComplete(string error)
        {
            if (FB.IsLoggedIn)
            {
                Debug.Log("<color=green>!!! LOGIN SUCCESS !!!</color>");
                if (currentUser == null)
                {
                    SetCurrentFacebookUserInfo();
                    // currentUser is set synchronously by the line before, so its ID is ready for
                    // the friends query.
                    LoadMyFacebookFriends(currentUser.ID);
                }

                onLoggedIn?.Invoke(true);
            }
            else if (!FB.IsLoggedIn && string.IsNullOrEmpty(error))
            {
                // Login Cancelled
                onLoggedIn?.Invoke(false);
                Debug.Log("Cancel to login");
            }
            else
            {
                onLoggedIn?.Invoke(false);
                Debug.LogError("Error loging in to Facebook" + error);
            }

            // Cleared so that a later call, such as the one from OnInitComplete, cannot invoke the
            // same callback a second time.
            onLoggedIn = null;
        }

        /// <summary>
        /// Requires InitSDK to have run, since the three tables cleared here are created there.
        /// Clearing currentUser lets the next login fetch user info again.
        /// </summary>
        public void Logout()
        {
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }

            Debug.Log("<color=yellow>!!LOGOUT!!</color>");
            currentUser = null;

            facebookFriendDataLookup.Clear();
            facebookNameLookup.Clear();
            currentUserFriendList.Clear();
        }

        /// <summary>
        /// content must be a FacebookShareContent; its ShareLink is sent along with the title and
        /// description, and the picture argument is left null.
        /// </summary>
        public void Share(ShareContent content, Action<bool> shareResult)
        {
            onShared = shareResult;

            var facebookContent = content as FacebookShareContent;
            FB.ShareLink(facebookContent.ShareLink,
                facebookContent.Title,
                facebookContent.Desciption,
                null,
                OnReceivedShareResult);
        }

        private void OnReceivedShareResult(IShareResult result)
        {
            // A cancelled share counts as a failure, the same as an error.
            if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
            {
                Debug.Log("ShareLink Error: " + result.Error);
                onShared?.Invoke(false);
            }
            else
            {
                if (!String.IsNullOrEmpty(result.PostId))
                {
                    Debug.Log(result.PostId);
                }

                Debug.Log("ShareLink success!");
                onShared?.Invoke(true);
            }

            onShared = null;
        }

        /// <summary>
        /// True only when the SDK has a session and the current user has been built, so it stays
        /// false between the login and OnLoginComplete.
        /// </summary>
        public bool IsLoggedIn()
        {
            Debug.Assert(FB.IsInitialized, "Facebook SDK is not initialized, IsLoggedIn() should not be called");

            return FB.IsLoggedIn && currentUser != null;
        }

        public bool IsInitialized()
        {
            return FB.IsInitialized;
        }

        /// <summary>
        /// Returns the live list, which the next friends query clears and refills.
        /// </summary>
        public List<SocialMediaUser> GetFriends()
        {
            return currentUserFriendList;
        }

        /// <summary>
        /// Return single SocialMediaUser that has a friendID with current user
        /// If it has not loaded yet, return null
        /// </summary>
        /// <param name="facebookId"></param>
        /// <returns>if it doesn't have friend data with that ID, return null</returns>
        public SocialMediaUser GetFriend(string facebookId)
        {
            Debug.Assert(!string.IsNullOrEmpty(facebookId), "FacebookID cannot be empty");
            Debug.Assert(facebookFriendDataLookup.Count > 0 && facebookFriendDataLookup.ContainsKey(facebookId),
                "There is something wrong with friend table");

            FacebookUser friend;
            // Returns null for an unknown id, for example before the friends query has finished.
            return facebookFriendDataLookup.TryGetValue(facebookId, out friend) ? friend : null;
        }

        #region Reset Properties
		/// <summary>
		/// Asks the Graph API for up to friendLimit friends with their first names, reading each
		/// entry of the data array as a dictionary with id and first_name. On success, the list and
		/// lookup are updated before FriendInfoReceived gets the array; on error, the event gets
		/// null.
		/// </summary>
		private void LoadMyFacebookFriends(string facebookId)
		{
			Debug.Assert(FB.IsLoggedIn, "You should log in first!!!");
			var query = string.Format ("{0}/friends?fields=first_name&limit={1}", facebookId, friendLimit);

			FB.API (query, HttpMethod.GET, result => {
				if (result.Error == null) {		
					Debug.Log(result.RawResult);
					var friendList = (IList)result.ResultDictionary ["data"];

					Debug.Log ("Friend Count from Facebook: " + friendList.Count);
					var friends = new FacebookUser[friendList.Count];
					for (var i = 0; i < friendList.Count; i++) {
						var dic = (Dictionary<string, object>)friendList [i];
						var newFriend = new FacebookUser ((string)dic ["id"], (string)dic ["first_name"], null);

						friends [i] = newFriend;
						facebookFriendDataLookup [newFriend.ID] = newFriend;
					}

					Debug.Assert (currentUserFriendList != null, "CurrentUserFriendList should not be null");
					currentUserFriendList?.Clear ();
					currentUserFriendList.AddRange (friends);
					FriendInfoReceived?.Invoke (friends);
				} else {
					Debug.Assert (false, "Cannot load facebook friend for this facebook id: " + currentUser.ID);
					FriendInfoReceived?.Invoke (null);
				}
			});
        }

        // Unity Stuff

        private void OnHideUnity(bool isGameShown)
        {
            // Example: with timeScale 0.5, hiding saves 0.5 and sets 0, and showing the game again
            // restores 0.5.
            var prev = Time.timeScale;
            if (!isGameShown) timeScaleBeforeHide = prev;
            Time.timeScale = isGameShown ? timeScaleBeforeHide : 0; // ? Resume : Pause;
        }

        private void SetCurrentFacebookUserInfo()
        {
            Debug.Assert(FB.IsLoggedIn, "Should log in first");

            // The user starts with an empty name that the asynchronous query fills in;
            // SetupUserInfoFinished fires only after that name arrives.
            var fbUserID = AccessToken.CurrentAccessToken.UserId;
            currentUser = new FacebookUser(fbUserID, string.Empty, null);

            FetchUserNameFromFacebook(fbUserID, name =>
            {
                currentUser.SetName(name);
                SetupUserInfoFinished?.Invoke();
            });
        }

        /// <summary>
        /// A cached name is returned synchronously; otherwise the callback runs when the query
        /// finishes. Parse failures and API errors both yield an empty string and are not cached,
        /// so the next call queries again.
        /// </summary>
        public void FetchUserNameFromFacebook(string facebookID, Action<string> responseCallback)
		{
            // if data is already loaded, return
            var fbName = string.Empty;

            if (facebookNameLookup.TryGetValue(facebookID, out fbName) == false)
            {
                var query = (string.Format("/{0}?fields=first_name", facebookID));
                FB.API(query, HttpMethod.GET, result =>
                {
                    if (result.Error == null)
                    {
                        // ///////////////////////
                        // /// FIRST NAME QUERY
                        try
                        {
                            var data = JObject.Parse(result.RawResult);
                            fbName = data["first_name"].ToString();
                            facebookNameLookup.Add(facebookID, fbName);

                            responseCallback(fbName);
                        }
                        catch (System.Exception)
                        {
                            fbName = string.Empty;
							responseCallback (fbName);
                        }
                        // //////////////////////
                    }
                    else
                    {
                        fbName = String.Empty;
						responseCallback(fbName);
                    }
                });
            }
            else
            {
                responseCallback(fbName);
            }
            
        }

        #endregion

        #region TEST_FEATURES

        /// <summary>
        /// Logs the current user's name and id, or nulls when no user has been built yet.
        /// </summary>
        public SocialMediaUser GetUser()
        {
            Debug.Assert(FB.IsLoggedIn, "You must login to Facebook");
            Debug.Log("<color=green>Name: " + (currentUser == null ? null : currentUser.Name) +
                      " | FacebookID: " + (currentUser == null ? null : currentUser.ID) + "</color>");

            return currentUser;
        }

        #endregion
    }
}
