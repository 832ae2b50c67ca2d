/*
 * Failed response: it is built either from a server error object carrying error_code, or directly
 * with a chosen code through CreateCustomError.
 */
using Newtonsoft.Json.Linq;
using System;

namespace TaltaTix.Backend
{
	public class ResponseError : Response
	{
		public override MessageType Type { get { return MessageType.ResponseError; } }
		public override bool IsSuccess { get { return false; } }

		public ResponseError(JToken error, string actionName)
		{
			ActionName = actionName;
			try
			{
				// A missing error_code makes SelectToken return null, so the call throws; a
				// non-integer also throws; both end in status 1002, with Raw still set.
				StatusCode = error.SelectToken("error_code").ToObject<int>();
				Raw = error.ToString();
			}
			catch (Exception e)
			{
				StatusCode = 1002;
				ExceptionMessage = e.Message;
				Raw = error.ToString();
			}
		}

		protected ResponseError() { }

		public static ResponseError CreateCustomError(int code, string exception, string rawMessage = null)
		{
			return new ResponseError() { StatusCode = code, ExceptionMessage = exception, Raw = rawMessage };
		}
	}
}
