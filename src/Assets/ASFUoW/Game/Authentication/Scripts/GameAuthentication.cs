/*
 * A generic per-game entry point: there is one singleton per pair of player and game model types.
 * It owns the typed containers, hands them to the shared Authentication through Init, and forwards
 * Authenticate. It turns container DataChanged events into PlayerDataChanged and GameDataChanged.
 * It raises AllDataAvailable once each container has changed at least once, and because the flags
 * are never reset, every further change raises it again.
 */
using System;
using TaltaTix.Utilities;

namespace TaltaTix.UserAuthentication
{
	public class GameAuthentication<TPlayerData, TGameData> : Singleton<GameAuthentication<TPlayerData, TGameData>>
		where TPlayerData : BasePlayerDataModel
		where TGameData : BaseGameDataModel
	{
		public readonly PlayerDataContainer<TPlayerData> PlayerDataContainer = new PlayerDataContainer<TPlayerData>();
		public readonly GameDataContainer<TGameData> GameDataContainer = new GameDataContainer<TGameData>();
		
		public TPlayerData  PlayerData => this.PlayerDataContainer.Data;
		public TGameData    GameData => this.GameDataContainer.Data;
		
		public event Action PlayerDataChanged;
		public event Action GameDataChanged;
		public event Action AllDataAvailable;
		
		private bool isPlayerDataAvailable;
		private bool isGameDataAvailable;

        public GameAuthentication() : base()
        {
            this.PlayerDataContainer.DataChanged += this.OnPlayerDataChanged;
            this.GameDataContainer.DataChanged   += this.OnGameDataChanged;
        }
        
		/// <summary>
		/// Must be called once, before Authenticate, because Authentication.Init asserts that it
		/// has not already received containers. It is virtual so subclasses can extend the setup.
		/// </summary>
		public virtual void Init()
		{
			Authentication.Instance.Init(this.PlayerDataContainer, this.GameDataContainer);
		}

		public void Authenticate(Action<bool, string> callback)
		{
			Authentication.Instance.Authenticate(callback);
		}

        /// <summary>
        /// Listeners get GameDataChanged before the flag is set, so inside that handler
        /// AllDataAvailable has not yet been raised for this change.
        /// </summary>
        private void OnGameDataChanged()
        {
            this.GameDataChanged?.Invoke();
            this.isGameDataAvailable = true;
            this.CheckToRaiseAllDataAvailable();
        }

        private void OnPlayerDataChanged()
        {
            this.PlayerDataChanged?.Invoke();
            this.isPlayerDataAvailable = true;
            this.CheckToRaiseAllDataAvailable();
        }

        private void CheckToRaiseAllDataAvailable()
        {
            if (this.isPlayerDataAvailable && this.isGameDataAvailable)
            {
                this.AllDataAvailable?.Invoke();
            }
        }
	}
}
