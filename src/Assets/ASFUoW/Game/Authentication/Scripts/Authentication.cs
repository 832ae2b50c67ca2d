/*
 * Coordinates sign-in. Authenticate stores one result callback and starts PlayerDataService and
 * GameDataService together, and their events decide the outcome. Either service's GetDataFailed
 * reports (false, prefixed message), and GameDataAvailable reports (true, null). The game data
 * steps that use the player's Key and IV wait on EncryptionReady. That event is raised only after
 * the game data service has asked for it and the player service reports a player available, in
 * whichever order those two arrive. Init must run once, before Authenticate, to hand over the
 * containers and subscribe these handlers. Server force-logout events are passed on through
 * ForceLogout.
 */
using System;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.UserAuthentication
{
    public class Authentication : Singleton<Authentication>
    {
        public PlayerDataService PlayerService { get; private set; }
        public GameDataService  GameDataService { get; private set; }
        public bool IsLoggedIn { get; private set; }
        
        public event Action EncryptionReady;
		public event Action ForceLogout;

		/// <summary>
		/// Set when the game data service raises EncryptionDataWaiting. Nothing resets it, so once
		/// both conditions hold, every later PlayerAvailable or EncryptionDataWaiting raises
		/// EncryptionReady again.
		/// </summary>
		private bool isRequestedEncryptData;
        /// <summary>
        /// Only the most recent Authenticate callback is kept. It can be called more than once in a
        /// run, for example once for each service that fails.
        /// </summary>
        private Action<bool, string> callback;

        public Authentication()
        {
            this.PlayerService      = new PlayerDataService();
            this.GameDataService    = new GameDataService();
        }

        public void Init(PlayerDataContainer playerDataContainer, GameDataContainer gameDataContainer)
        {
            // Init subscribes handlers, so a second call would subscribe them twice; this assert
            // reports that case.
            Debug.Assert(this.PlayerService.DataContainer == null && this.GameDataService.DataContainer == null, "Authentication already init.");
            this.PlayerService.Init(playerDataContainer);
            this.PlayerService.PlayerAvailable += this.OnPlayerAvailable;
            this.PlayerService.GetDataFailed += this.OnPlayerServiceGetDataFailed;
			this.PlayerService.ServerForceLogout += this.OnServerForceLogout;
			
            this.GameDataService.Init(gameDataContainer);
            this.GameDataService.GameDataAvailable += this.OnGameDataAvailable;
            this.GameDataService.EncryptionDataWaiting += this.OnEncryptionDataWaiting;
            this.GameDataService.GetDataFailed += this.OnGameDataServiceGetDataFailed;
        }

        public void Authenticate(Action<bool, string> callback)
        {
            this.callback = callback;
            PlayerService.SetupPlayerData();
            GameDataService.SetupGameData();
        }

        private void OnGameDataServiceGetDataFailed(string errorMessage)
        {
            var message = string.Format("Setup game data failed: {0}", errorMessage);
            callback?.Invoke(false, message);
        }

        private void OnPlayerServiceGetDataFailed(string errorMessage)
        {
            var message = string.Format("Setup player data failed: {0}", errorMessage);
            callback?.Invoke(false, message);
        }
            
        private void OnPlayerAvailable()
        {
            TryInvokeEncryptionEvent();
        }

        private void OnEncryptionDataWaiting()
        {
            this.isRequestedEncryptData = true;
            TryInvokeEncryptionEvent();
        }

        /// <summary>
        /// Both handlers call this, so the event fires on whichever of the two arrives second. If
        /// the player arrives first, the flag is still false and nothing happens until
        /// EncryptionDataWaiting, and the reverse also holds.
        /// </summary>
        private void TryInvokeEncryptionEvent()
        {
            if (this.isRequestedEncryptData && PlayerService.IsPlayerAvailable)
            {
                this.EncryptionReady?.Invoke();
            }
        }

        private void OnGameDataAvailable()
        {
            // GameDataAvailable is only reached after EncryptionReady, which itself required
            // IsPlayerAvailable, so both containers are expected to hold data here.
            Debug.Assert(PlayerService.DataContainer.GenericData != null && GameDataService.DataContainer.GenericData != null, "Game data and Player data must available");
            callback?.Invoke(true, null);
        }

        private void OnServerForceLogout()
        {
            this.ForceLogout?.Invoke();
        }
    }
}
