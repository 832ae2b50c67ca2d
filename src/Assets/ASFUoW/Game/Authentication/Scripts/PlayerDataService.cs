/*
 * Finds or creates the player account and extracts the key material used for the local game data
 * files. SetupPlayerData first tries a player ID saved on disk, then the default social platform's
 * logged-in user. Otherwise it looks up the location and registers through a handler that the game
 * must supply. Responses go through OnGetUser or OnRegisterUser. Success stores the model, saves
 * the player ID, decodes Key and IV and raises PlayerAvailable. Specific error codes lead to
 * social registration or a forced logout and retry, and any other error raises GetDataFailed. The
 * service also listens for the server's FORCE_LOGOUT event.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.IO;
using TaltaTix.Location;
using TaltaTix.SocialMedia;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.UserAuthentication
{
    public class PlayerDataService : IServerEventListener
    {
        /// <summary>
        /// Games build their own RegisterUser request here, including its parameters. The service
        /// passes in only the region, plus the social ID for the second delegate, and its own
        /// response handler.
        /// </summary>
        public delegate RegisterUser RegisterUserRequestHandler(string region, Action<Response> callback);
        public delegate RegisterUser RegisterSocialUserRequestHandler(string region, string socialMediaID, Action<Response> callback);
        
        /// <summary>
        /// A plain text file holding the current player ID. SwitchPlayerData also writes the
        /// previous ID beside it, with a .old suffix.
        /// </summary>
        public const string DataPath    = "LocalGameData/PlayerData";
        
        public PlayerDataContainer DataContainer { get; private set; }
        public BasePlayerDataModel Data => this.DataContainer.GenericData;

        public event Action PlayerAvailable;
        public event Action<string> GetDataFailed;

        public event Action ServerForceLogout;

        public string PlayerID              { get; private set; }
        /// <summary>
        /// Decoded from Crypt.Key and Crypt.IV of the player data. They stay null until a player is
        /// set, so the encrypted game data files cannot be used before PlayerAvailable.
        /// </summary>
        public byte[] Key                   { get; private set; }
        public byte[] IV                    { get; private set; }
        /// <summary>
        /// The last failed response passed to OnError, kept so callers can inspect more than the
        /// message.
        /// </summary>
        public Response LastErrorResponse   { get; private set; }
        public bool     IsPlayerAvailable   { get; private set; }
        /// <summary>
        /// Reset on each SetupPlayerData call and set only after a successful registration.
        /// </summary>
        public bool     IsNewPlayer         { get; private set; }
        
        private RegisterUserRequestHandler customRegister;
        private RegisterSocialUserRequestHandler customSocialRegister;

        /// <summary>
        /// Registers this object for the FORCE_LOGOUT server event on the game server connection,
        /// after which OnServerEvent raises ServerForceLogout.
        /// </summary>
        public void Init(PlayerDataContainer dataContainer)
        {
            this.DataContainer = dataContainer;
            
            var message = new List<string>()
            {
                "FORCE_LOGOUT"
            };
            BackendService.Instance.RegisterServerEventListener(ConnectionType.GameServer, this, message.ToArray());
        }
        
        public bool HasLocalFile()
        {
            return FileWrapper.IsExist(PlayerDataService.DataPath);
        }
        
        /// <summary>
        /// Saves the new ID as the current one and keeps the previous ID in the .old file; an empty
        /// previous ID leaves the .old file untouched. When the same player is reloaded, the old
        /// and new IDs match, so .old ends up equal to the current ID.
        /// </summary>
        public void SwitchPlayerData(string newPlayerID)
        {
            var oldPlayerId = this.PlayerID;
            
            this.PlayerID = newPlayerID;
            FileWrapper.Save(PlayerDataService.DataPath, newPlayerID);
			if (!string.IsNullOrEmpty(oldPlayerId))
			{
				FileWrapper.Save(PlayerDataService.DataPath + ".old", oldPlayerId);
			}
		}
        
        public void SetupPlayerData()
        {
            this.IsNewPlayer = false;
            if (this.TryGetUser())
            {
                return;
            }
            
            // There is no saved or social identity, so a new account is registered with the
            // country code that the location lookup returns.
            TALocationService.Instance.GetLocation((GeoModel data, string errorMessage) =>
            {
                RegisterUser(data.CountryCode);
            });
        }

        /// <summary>
        /// Returns true once a GetUser request has been sent, not once the user is known; the
        /// result arrives later in OnGetUser. A saved ID takes priority over a social login. An
        /// empty saved file counts as no saved ID, but ReadFile still sets PlayerID to that empty
        /// value.
        /// </summary>
        public bool TryGetUser()
        {
            var foundUser = false;
            var socialMediaPlatform = PlatformManager.Instance.GetDefault();
            if (FileWrapper.IsExist(PlayerDataService.DataPath) && this.ReadFile())
            {
                GetUser();
                foundUser = true;
            }
            // Social login
            else if (socialMediaPlatform != null && socialMediaPlatform.IsLoggedIn())
            {
                GetUser(socialMediaPlatform.GetSocialMediaKey(), socialMediaPlatform.GetUser().ID);
                foundUser = true;
            }
            
            return foundUser;
        }

        public void SetRegisterUserRequestHandler(RegisterUserRequestHandler customRegister)
        {
            this.customRegister = customRegister;
        }

        public void SetSocialRegisterUserRequestHandler(RegisterSocialUserRequestHandler customSocialRegister)
        {
            this.customSocialRegister = customSocialRegister;
        }
        
        /// <summary>
        /// Both overloads assert that the matching handler was set. The handler builds the request,
        /// and OnRegisterUser handles the reply.
        /// </summary>
        private void RegisterUser(string region)
        {
            Debug.Assert(this.customRegister != null, "Please specify custom register request");
            var request = this.customRegister.Invoke(region, this.OnRegisterUser);
            
            BackendService.Instance.SendRequest(request);
        }

        private void RegisterUser(string region, string socialMediaID)
        {
            Debug.Assert(this.customSocialRegister != null, "Please specify custom social register request");
            var request = this.customSocialRegister.Invoke(region, socialMediaID, this.OnRegisterUser);
            
            BackendService.Instance.SendRequest(request);
        }
        
        private void GetUser()
        {
            var request = new GetUser(this.DataContainer.ModelType, new GetUser.Params() { PlayerID = this.PlayerID}, this.OnGetUser);
            
            BackendService.Instance.SendRequest(request);
        }

        private void GetUser(string socialMediaKey, string socialMediaID)
        {
            // The social media key becomes the parameter name and the social ID becomes its value,
            // as built in GetUser.
            var request = new GetUser(this.DataContainer.ModelType, new GetUser.Params() { SocialMediaKey = socialMediaKey, SociaMediaID = socialMediaID}, this.OnGetUser);
            
            BackendService.Instance.SendRequest(request);
        }

        /// <summary>
        /// Ends the existing session on the server, then retries GetUser with the same identity. A
        /// failed logout goes to OnError.
        /// </summary>
        private void ForceLogout()
        {
            var request = new ForceLogout(new ForceLogout.Params(){ PlayerId = this.PlayerID }, (response) =>
            {
                if (response.IsSuccess)
                {
                    this.GetUser();
                }
                else
                {
                    this.OnError(response);
                }
            });
            
            BackendService.Instance.SendRequest(request);
        }

        private void ForceLogout(string socialMediaKey, string socialMediaID)
        {         
            var request = new ForceLogout(new ForceLogout.Params(){ SocialMediaKey = socialMediaKey, SocialMediaId = socialMediaID }, (response) =>
            {
                if (response.IsSuccess)
                {
                    this.GetUser(socialMediaKey, socialMediaID);
                }
                else
                {
                    this.OnError(response);
                }
            });
            
            BackendService.Instance.SendRequest(request);
        }

        private bool ReadFile()
        {
            this.PlayerID = FileWrapper.LoadAsString(PlayerDataService.DataPath);
            return !string.IsNullOrEmpty(PlayerID);
        }
        
        private void SetPlayerData(BasePlayerDataModel playerData)
        {
            // SetData raises DataChanged before Key and IV are decoded, so DataChanged listeners
            // cannot use encryption yet. PlayerAvailable, which gates game data decryption, is
            // raised last.
            this.DataContainer.SetData(playerData);
            // Saves the server's player ID so that the next start takes the saved-ID path in
            // TryGetUser.
            this.SwitchPlayerData(this.DataContainer.GenericData.GenericUser.PlayerId);
            this.Key  = Encryption.FromBase64ToByte(this.DataContainer.GenericData.Utils.Crypt.Key);
            this.IV   = Encryption.FromBase64ToByte(this.DataContainer.GenericData.Utils.Crypt.IV);
            this.IsPlayerAvailable = true;
            this.PlayerAvailable?.Invoke();
        }
        
        private void OnGetUser(Response response)
        {
            if (!response.IsSuccess)
            {
                var responseError = response as ResponseError;
                // A 4005 status leads to a new registration as a social user, using the location's
                // country code and the default platform's user ID.
                if (responseError.StatusCode == 4005)
                {
                    TALocationService.Instance.GetLocation((GeoModel data, string errorMessage) =>
                    {
                        var socialPlatform = PlatformManager.Instance.GetDefault();
                        RegisterUser(data.CountryCode, socialPlatform.GetUser().ID);
                    });
                }
                else if (responseError.StatusCode == 403)
                {
                    // A 403 status forces a logout and then retries GetUser. It uses the saved
                    // player ID when one is known, and otherwise the default social platform's
                    // identity.
                    if (!string.IsNullOrEmpty(this.PlayerID))
                    {
                        this.ForceLogout();
                    }
                    else
                    {
                        var socialPlatform  = PlatformManager.Instance.GetDefault();
                        var socialMediaId   = socialPlatform.GetUser().ID;
                        this.ForceLogout(socialPlatform.GetSocialMediaKey(), socialMediaId);
                    }
                }
                else
                {
                    OnError(response);
                }
            }
            else
            {
                var responseSuccess = (ResponseSuccess)response;
                this.SetPlayerData(responseSuccess.ModelData as BasePlayerDataModel);
            }
        }

        private void OnRegisterUser(Response response)
        {
            if (!response.IsSuccess)
            {
                OnError(response);
            }
            else
            {
                // Set before SetPlayerData, so PlayerAvailable listeners already see a new player.
                this.IsNewPlayer = true;
                var responseSuccess = (ResponseSuccess)response;
                this.SetPlayerData(responseSuccess.ModelData as BasePlayerDataModel);
            }
        }
        
        /// <summary>
        /// GetDataFailed receives only the message; the whole response stays in LastErrorResponse.
        /// </summary>
        private void OnError(Response errorResponse)
        {
            this.LastErrorResponse = errorResponse;
            var message = errorResponse.ExceptionMessage;
            this.GetDataFailed?.Invoke(message);
        }

        /// <summary>
        /// Raised for every event delivered to this listener. Init registers only FORCE_LOGOUT, and
        /// Authentication forwards this as its ForceLogout event.
        /// </summary>
        public void OnServerEvent(ServerEvent serverEvent)
        {
            ServerForceLogout?.Invoke();
        }
    }
}
