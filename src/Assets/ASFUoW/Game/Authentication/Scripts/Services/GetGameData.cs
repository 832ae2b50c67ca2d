/*
 * Game data request whose response model type is passed in, so it deserializes into the game's own
 * BaseGameDataModel subclass. The platform string is its only parameter.
 */
using System;
using TaltaTix.Backend;

namespace TaltaTix.UserAuthentication
{
	public class GetGameData : GameRequest
	{
        private Type modelType;
        
		public GetGameData(Type ModelType, string platform, Action<Response> response) : base(response)
		{
			this.modelType = ModelType;
			this.AddParameter("platform", platform);
		}
		
		public override Type ModelDataType => this.modelType;
        public override string ActionName => "get_game_data";
		public override ConnectionType ConnectionType => ConnectionType.GameServer;
	}
}
