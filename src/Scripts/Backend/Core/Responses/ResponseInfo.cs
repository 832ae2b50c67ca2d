/*
 * Response to the first message on a connection. A "welcome" key marks it as a welcome, and then
 * "supported_clients" must be present, or ToObject on null throws; status is always 200.
 */
using System;
using Newtonsoft.Json.Linq;

namespace TaltaTix.Backend
{
	class ResponseInfo : Response
	{
		public override MessageType Type { get { return MessageType.ResponseInfo; } }
		public override bool IsSuccess { get { return true; } }

		public bool IsWelcome { get; private set; }
		public string[] SupportedClients { get; private set; }

		public ResponseInfo(JObject json)
		{
			Raw = json.ToString();
			IsWelcome = json["welcome"] != null;
			if(IsWelcome)
				SupportedClients = json["supported_clients"].ToObject<string[]>();
			StatusCode = 200;
		}
	}
}
