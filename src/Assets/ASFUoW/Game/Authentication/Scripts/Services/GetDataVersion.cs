/*
 * Parameterless game server request whose response is deserialized as DataVersionModel, the
 * version that GameDataService compares with its stored copy.
 */
using System;
using TaltaTix.Backend;

namespace TaltaTix.UserAuthentication
{
    public class GetDataVersion : GameRequest
    {
		public GetDataVersion(Action<Response> response) : base(response)
        {
        }
		
		public override Type ModelDataType => typeof(DataVersionModel);
        public override string ActionName => "get_data_version";
		public override ConnectionType ConnectionType => ConnectionType.GameServer;
	}
}
