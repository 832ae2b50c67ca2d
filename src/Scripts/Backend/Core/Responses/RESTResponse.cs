/*
 * Carries a raw HTTP body and status code; only 2xx counts as success, so 304, or the 1001 set for
 * transport failures, counts as a failure.
 */
using System;

namespace TaltaTix.Backend
{
    public class RESTResponse : Response
    {
        public override MessageType Type { get { return MessageType.RESTResponse; } }
        public override bool IsSuccess
        {
			get
			{ 
				return (StatusCode >= 200 && StatusCode < 300); 
			} // 2xx responses are successful
		}

		public RESTResponse(string raw, int statusCode)
        {
            Raw = raw;
            StatusCode = statusCode;
        }
	}
}
