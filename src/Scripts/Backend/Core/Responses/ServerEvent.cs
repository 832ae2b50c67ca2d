/*
 * Server-pushed event that keeps the event JSON as Raw and, when a model type is given,
 * deserializes it into ModelData.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TaltaTix.Backend
{
	public class ServerEvent : Response
	{
        public override MessageType Type { get { return MessageType.ServerEvent; } }
        public override bool IsSuccess { get { return true; } }

		public ResponseData ModelData { get; private set; }

		public ServerEvent(ConnectionType connectionType, JToken eventToken, string actionName, Type dataType)
		{
			ActionName = actionName;
			string rawEvent = eventToken.ToString();
            // There is no catch here: a failed deserialization throws to the parser, which reports
            // status 1002. Raw is set only after deserialization succeeds.
            if (dataType != null)
            {
                ModelData = JsonConvert.DeserializeObject(rawEvent, dataType) as ResponseData;
                if (ModelData == null)
                    throw new Exception("Error parsing server response to model data format!");
            }

			Raw = rawEvent;
			StatusCode = 200;
		}
	}
}
