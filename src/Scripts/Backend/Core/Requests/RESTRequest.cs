using System;
using System.Collections.Generic;

namespace TaltaTix.Backend
{
	public class RESTRequest : Request
	{
		internal GameRequest GameRequest { get; private set; }
		internal Connection GameRequestConnection { get; private set; }

		public sealed override MessageType Type { get { return MessageType.RESTRequest; } }
		public override Channel Channel { get { return Channel.HTTP; } }
		public string Url { get; private set; }
		public RestMethod Method { get; set; }
		public Dictionary<string, string> Headers { get; private set; }
		public Dictionary<string, object> Params { get; private set; }
		public FilePostData FileData { get; private set; }

		public class FilePostData
		{
			public string FileName;
			public string ContentType;
			public byte[] Data;
		}

		public RESTRequest(string url, Action<Response> response) : base(response)
		{
			Url = url;
			Method = RestMethod.Get;
			Headers = null;
			Params = null;
			FileData = null;
		}

		public RESTRequest(string url, RestMethod method, Dictionary<string, object> parameters, FilePostData fileData, Dictionary<string, string> headers, Action<Response> responseCallback) : base(responseCallback)
		{
			Url = url;
			Method = method;
			Params = parameters;
			FileData = fileData;
			Headers = headers;

			GameRequest = null;
		}

		public RESTRequest(string url, RestMethod method, Dictionary<string, object> parameters, Dictionary<string, string> headers, Action<Response> responseCallback) : base(responseCallback)
		{
			Url = url;
			Method = method;
			Params = parameters;
			Headers = headers;

			GameRequest = null;
		}

		public RESTRequest(Connection connection, GameRequest gameRequest) : base(gameRequest.ResponseCallback)
		{
			Method = RestMethod.Get;

			GameRequest = gameRequest;
			GameRequestConnection = connection;
		}

		public override string Serialize(Connection connection)
		{
#if WASM_BUILD
			if(Url != null && Url.EndsWith("/") == false)
				Url += "/";
#endif // WASM_BUILD

			if (GameRequest != null)
			{
				GameRequest.Serialize(connection);

				Params = new Dictionary<string, object>(GameRequest.ApiParameters); 
				
				Url = string.Format("{0}{1}{2}{3}", connection.HTTPPrefix, connection.Host, connection.HTTPPostfix, GameRequest.ActionName);
				Url = BackendUtils.EncodeURL(Url, Params);
			}

			return null;
		}
	}
}
