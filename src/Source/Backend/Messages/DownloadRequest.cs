/*
 * A GET request whose response is parsed into one DownloadRequestResponse that the request owns.
 * Because ParseByteResponse fills that same object, the bytes read so far can be seen on Response
 * while the body is still downloading.
 */
using System;
using System.Net;
using System.Text;

namespace TaltaTix.Backend
{
    public class DownloadRequest : RESTRequest
    {
        public readonly DownloadRequestResponse Response;
        public Encoding Encoding { get; private set; }

        public DownloadRequest(string url, Action<Response> responseCallback) : base(url, responseCallback)
        {
            this.Method = RestMethod.Get;
            // Swaps the default response parsing for byte-level reading into this request's own
            // Response.
            this.ResponseParser = ParseByteResponse;
            this.Response = new DownloadRequestResponse();
        }

        public void SetEncoding(Encoding encoding)
        {
            // Must be set before the request is sent; null lets the response pick an encoding from
            // the server's character set, or UTF-8 when none is given.
            this.Encoding = encoding;
        }

        private static Response ParseByteResponse(Request request, HttpWebResponse webResponse)
        {
            DownloadRequest downloadRequest = request as DownloadRequest;
            DownloadRequestResponse downloadResponse = downloadRequest.Response;
            downloadResponse.ParseResponse((int)webResponse.StatusCode, webResponse, downloadRequest.Encoding);

            return downloadResponse;
        }
    }
}
