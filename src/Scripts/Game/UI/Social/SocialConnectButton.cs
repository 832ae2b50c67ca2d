/*
 * A button that links or unlinks the player with the default social platform. A click when already
 * socially logged in asks for confirmation and then unlinks through the backend. Otherwise it logs
 * in, and when autoLinkAccount is set it asks the backend which player owns the social ID. From
 * that answer it links, succeeds directly, or offers to wipe local data and restart. Results
 * funnel into OnConnectSuccess or OnConnectFailed, which re-enable the button and raise
 * ConnectionSuccess or ConnectionFailed.
 */
using System;
using UnityEngine;
using TaltaTix.Backend;
using TaltaTix.ErrorTracker;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.SocialManagement.Requests;
using TaltaTix.IO;
using TaltaTix.SocialMedia;
using TaltaTix.Utilities;
using NotNullAttributeInspector = TaltaTix.Utilities.Inspector.NotNullAttribute;

namespace TaltaTix.Hope.UI.Social
{
    public class SocialConnectButton : HopeButton
    {
        /// <summary>
        /// This is resolved on the first click from PlatformManager's default and reused
        /// afterwards.
        /// </summary>
        private ISocialMediaPlatform socialPlatform;
        /// <summary>
        /// When false, a successful platform login counts as success with no backend link step.
        /// </summary>
        [SerializeField] private bool autoLinkAccount = false;

        public event System.Action ConnectionStarted;
        public event System.Action ConnectionSuccess;
        public event System.Action ConnectionFailed;

        protected override void OnClicked()
        {
            if (this.socialPlatform == null)
            {
                this.socialPlatform = Singleton<PlatformManager>.Instance.GetDefault();
                Debug.Assert(this.socialPlatform != null, "Social platform should not be null if using social login button.");
            }
            // The button is disabled for the whole flow. Each ending re-enables it, except the
            // data-wipe restart.
            this.interactable = false;
            if (CurrentPlayer.IsSocialLoggedIn)
            {
                // unlink facebook account to this.player account.
                HopeDialogHelper.ShowConfirmation(
                    "social/connect-button/unlink-account-title".Get(),
                    "social/connect-button/unlink-account-message".Get(),
                    isSuccess => {
                        if (isSuccess)
                        {
                            if (this.ConnectionStarted != null)
                            {
                                this.ConnectionStarted();
                            }
                            // ConnectionStarted is raised only after confirmation; cancelling
                            // raises no event.
                            this.UnlinkSocialAccount();
                        }
                        else
                        {
                            // Cancelling restores the button without raising any event.
                            this.interactable = true;
                        }
                    }
                );
            }
            else
            {
                if (this.ConnectionStarted != null)
                {
                    this.ConnectionStarted();
                }
                this.socialPlatform.Login(this.OnLoginComplete);
            }
        }

        private void OnLoginComplete(bool isSuccess)
        {
            if (isSuccess)
            {
                if (this.autoLinkAccount)
                {
                    // Uses the ID of the user the platform has just logged in.
                    this.TryLinkAccountWithSocialID(this.socialPlatform.GetUser().ID);
                }
                else
                {
                    this.OnConnectSuccess();
                }
            }
            else
            {
                this.OnConnectFailed("Failed to login to social media");
            }
        }

        private void OnConnectSuccess()
        {
            this.interactable = true;
            if (this.ConnectionSuccess != null)
            {
                this.ConnectionSuccess();
            }
        }

        /// <summary>
        /// This is the shared failure exit for the login, the backend check, link, unlink and a
        /// declined data wipe. It also ends any platform login that is still active.
        /// </summary>
        private void OnConnectFailed(string errorMessage)
        {
            if (this.socialPlatform.IsLoggedIn())
            {
                // logout from social media to prevent automatic login again.
                this.socialPlatform.Logout();
            }

            this.interactable = true;
            if (this.ConnectionFailed != null)
            {
                this.ConnectionFailed();
            }
        }
        /// <summary>
        /// The branch depends on the player the backend reports for this social ID. If the backend
        /// returns empty and the profile has no FacebookID, LinkAccount runs. If the profile
        /// already has a FacebookID, it fails. If the backend returns the current PlayerId, it
        /// succeeds. If it returns another player's ID, the player is offered a data wipe.
        /// </summary>
        private void TryLinkAccountWithSocialID(string socialNetworkID)
        {
            this.CheckSocialLink(socialNetworkID, linkedID =>
            {
                if (string.IsNullOrEmpty(linkedID))
                {
                    // have not link with anyone yet.
                    if (string.IsNullOrEmpty(CurrentPlayer.Profile.FacebookID))
                    {
                        // Not link with any other account (link with guess account).
                        this.LinkAccount();
                    }
                    else
                    {
                        // link with other facebook id.
                        this.OnConnectFailed("This account already linked with another facebook id : " + CurrentPlayer.Profile.FacebookID);
                    }
                }
                else if (linkedID == CurrentPlayer.Profile.PlayerId)
                {
                    // Guest player has already linked with this facebook account.
                    Debug.LogAssertion("Social ID " + socialNetworkID + " already linked with Player ID : " + CurrentPlayer.Profile.PlayerId);
                    // No request is sent here, because the link already exists.
                    this.OnConnectSuccess();
                }
                else
                {
                    this.ShowClearUserDataConfirmation();
                }
            });
        }

        /// <summary>
        /// On confirm, this deletes both local data files and all PlayerPrefs, then calls
        /// GameRestart.RestartGame. The button is left disabled on that path.
        /// </summary>
        private void ShowClearUserDataConfirmation()
        {
            HopeDialogHelper.ShowConfirmation(
                "social/connect-button/account-already-link-title".Get(),
                "social/connect-button/account-already-link-message".Get(),
                isConfirm => {
                    if (isConfirm)
                    {
                        FileWrapper.Delete("LocalGameData/GameData");
                        FileWrapper.Delete("LocalGameData/PlayerData");

                        Debug.Log("Player data is removed ");
                        PlayerPrefs.DeleteAll();

                        GameRestart.RestartGame("Loader", Configs.GameRestart.ExcludedObjectList);
                    }
                    else
                    {
                        // Declining counts as a failed connection, which also logs out of the
                        // platform.
                        this.OnConnectFailed(null);
                    }
                }
            );
        }

        /// <summary>
        /// Links the current player ID with the logged-in social user's ID. On success, the
        /// server-returned user replaces CurrentPlayer.Data.User and listeners are notified before
        /// success is reported.
        /// </summary>
        private void LinkAccount()
        {
            LinkAccount.Params param = new LinkAccount.Params();
            param.PlayerID = CurrentPlayer.Profile.PlayerId;
            param.FacebookID = this.socialPlatform.GetUser().ID;
            MonoSingleton<BackendService>.Instance.SendRequest(new LinkAccount(
                param,
                response =>
                {
                    if (response.IsSuccess)
                    {
                        var endResult = (response as ResponseSuccess).ModelData as LinkAccountResult;
                        Debug.Assert(endResult != null, "End result data is not valid!");

                        CurrentPlayer.Data.User = endResult.User;
                        CurrentPlayer.Data.RaiseUserDataChanged();

                        // Error reports are tagged with the current player ID once the link
                        // succeeds.
                        ErrorTrackerManager.SetUserID(CurrentPlayer.Profile.PlayerId);

                        this.OnConnectSuccess();
                    }
                    else
                    {
                        this.OnConnectFailed(string.Format("Link account is failed for user with facebook id: {0}", param.FacebookID));
                    }
                }
            ));
        }

        /// <summary>
        /// Mirrors LinkAccount. After a successful unlink, the user data is replaced, the platform
        /// session is logged out, and only then is success reported.
        /// </summary>
        private void UnlinkSocialAccount()
        {
            UnlinkAccount.Params param = new UnlinkAccount.Params();
            param.PlayerID = CurrentPlayer.Profile.PlayerId;
            param.FacebookID = this.socialPlatform.GetUser().ID;
            MonoSingleton<BackendService>.Instance.SendRequest(new UnlinkAccount(
                param,
                 response =>
                 {
                     if (response.IsSuccess)
                     {
                         var endResult = (response as ResponseSuccess).ModelData as UnlinkAccountResult;
                         Debug.Assert(endResult != null, "End result data is not valid!");

                         CurrentPlayer.Data.User = endResult.User;
                         CurrentPlayer.Data.RaiseUserDataChanged();
                         this.socialPlatform.Logout();
                         this.OnConnectSuccess();
                     }
                     else
                     {
                         this.OnConnectFailed(string.Format("Unlink account is failed for user id: {0}", param.PlayerID));
                     }
                 }
             ));
        }

        /// <summary>
        /// Passes the backend's PlayerID for socialID to callback. A failed request goes straight
        /// to OnConnectFailed and never calls callback.
        /// </summary>
        private void CheckSocialLink(string socialID, Action<string/*linkedId*/> callback)
        {
            MonoSingleton<BackendService>.Instance.SendRequest(new CheckSocialAccount(socialID, response =>
            {
                if (response.IsSuccess)
                {
                    var result = (response as ResponseSuccess).ModelData as CheckLinkResult;
                    callback(result.PlayerID);
                }
                else
                {
                    this.OnConnectFailed(string.Format("Failed to check link id with social id : {0}", socialID));
                }
            }));
        }
    }
}
