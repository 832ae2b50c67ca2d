using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

using Newtonsoft.Json;

using TaltaTix.Log;
using TaltaTix.Utilities;

using UnityEngine;

namespace TaltaTix.Backend
{
	internal class RESTService
	{
		private int idCounter = 0;

		private readonly Queue<RESTRequest> requestQueue = new Queue<RESTRequest>();
		
		private readonly Dictionary<int, RESTRequest> immediateRequests = new Dictionary<int, RESTRequest>(4);
		
		private readonly ConcurrentQueue<Response> responseQueue = new ConcurrentQueue<Response>();

		internal void SendRequestImmediately(RESTRequest request)
		{
			idCounter++;
			request.Id = idCounter;

			immediateRequests.Add(request.Id, request);
			
			SendAsync(request);
		}

		internal void SendRequestQueued(RESTRequest request)
		{
			idCounter++;
			request.Id = idCounter;

			requestQueue.Enqueue(request);
		}

        private HttpWebRequest CreateWebRequest(RESTRequest request)
        {
            request.Serialize(request.GameRequestConnection);
            var webRequest = WebRequest.Create(request.Url) as HttpWebRequest;
            switch (request.Method)
            {
                case RestMethod.Head:
                    webRequest.Method = "HEAD";
                    break;
                case RestMethod.Get:
                    webRequest.Method = "GET";
                    break;
                case RestMethod.Post:
                    {
                        webRequest.Method = "POST";
                        Debug.Assert(request.Params != null, "Missing post parameters!");
                        if (request.FileData == null) // no file, normal post
                        {
                            webRequest.ContentType = "application/json";
                            using (var writer = new StreamWriter(webRequest.GetRequestStream()))
                            {
                                string json = JsonConvert.SerializeObject(request.Params);
                                writer.Write(json);
                            }
                        }
                        else
                        {
                            string boundary = BackendUtils.GenerateMultipartBoundary();
                            var boundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

                            webRequest.ContentType = "multipart/form-data; boundary=" + boundary;

                            using (var stream = webRequest.GetRequestStream())
                            {
                                var contentDisposition = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";

                                foreach (var pair in request.Params)
                                {
                                    stream.Write(boundaryBytes, 0, boundaryBytes.Length);
                                    var formItemBytes = Encoding.UTF8.GetBytes(string.Format(contentDisposition, pair.Key, pair.Value));
                                    stream.Write(formItemBytes, 0, formItemBytes.Length);
                                }
                                stream.Write(boundaryBytes, 0, boundaryBytes.Length);

                                var fileContentDispositionWithContentType = "Content-Disposition: form-data; name=\"file\"; filename=\"{0}\"\r\nContent-Type: {1}\r\n\r\n";

                                string fileContentDisposition = string.Format(fileContentDispositionWithContentType, request.FileData.FileName, request.FileData.ContentType);
                                var fileContentDispositionBytes = Encoding.UTF8.GetBytes(fileContentDisposition);
                                stream.Write(fileContentDispositionBytes, 0, fileContentDispositionBytes.Length);

                                stream.Write(request.FileData.Data, 0, request.FileData.Data.Length);

                                var trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                                stream.Write(trailer, 0, trailer.Length);
                            }
                        }
                        break;
                    }
                default:
                    Debug.Assert(false, "Unknown request method!");
                    break;
            }

#if UNITY_WEBPLAYER
			webRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
#endif

			if (request.Headers != null)
            {
                foreach (var item in request.Headers)
                {
                    webRequest.Headers.Add(item.Key, item.Value);
                }
            }
            return webRequest;
        }

		internal void Update()
		{
			Response response;
			if(responseQueue.TryDequeue(out response))
			{
				BackendLogger.Log(ConnectionType.REST, response.IsSuccess ? LogLevel.Info : LogLevel.Error, response.Raw);
				
				if(requestQueue.Count > 0 && requestQueue.Peek().Id == response.Id)
					requestQueue.Dequeue().OnResponse(response);
				else // not in the normal queue, check if it's in the immediate queue
				{
					Debug.Assert(immediateRequests.ContainsKey(response.Id), "Response ID doesn't have matching request!");
					
					immediateRequests[response.Id].OnResponse(response);
					immediateRequests.Remove(response.Id);
				}
			}

			if(requestQueue.Count > 0 && (requestQueue.Peek().Status == RequestStatus.NotSent))
			{
				RESTRequest request = requestQueue.Peek();
				SendAsync(request);
			}
		}

		private void SendAsync(RESTRequest request)
		{
			BackendLogger.Log(ConnectionType.REST, Log.LogLevel.Info, string.Format("Request Sent: {0}", request.Url));
			request.OnSent();

			ThreadPool.QueueUserWorkItem(new WaitCallback(obj =>
			{
				HttpWebResponse webResponse = null;
				try
				{
					HttpWebRequest webRequest = (HttpWebRequest)CreateWebRequest(request);
					webResponse = (HttpWebResponse)webRequest.GetResponse();

					Response response = ParseResponse(request, webResponse);
					responseQueue.Enqueue(response);
				}
				catch (Exception e)
				{
					int code = 1001;
					string exceptionMessage = e.Message;

					Response response;

					WebException webEx = e as WebException;
					if (webEx != null && webEx.Status == WebExceptionStatus.ProtocolError)
					{
						Debug.LogError(string.Format("[{0}] {1}", ConnectionType.REST, webEx.Message));
						HttpWebResponse errorResponse = webEx.Response as HttpWebResponse;

						response = ParseTextResponse(request, errorResponse);
					}
					else
					{
						Debug.LogError(string.Format("[{0}] {1}", ConnectionType.REST, e));
						response = new RESTResponse(exceptionMessage, code) { Id = request.Id };
					}

					responseQueue.Enqueue(response);
				}
                finally
                {
					if(webResponse != null)
						webResponse.GetResponseStream().Dispose();
                }
			}));
		}

		private string GetResponseBody(HttpWebResponse response)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding(response.CharacterSet);
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(stream, encoding))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        private Response ParseResponse(RESTRequest request, HttpWebResponse webResponse)
        {
            Response response;
            
            if (request.ResponseParser != null)
                response = request.ResponseParser(request, webResponse);
            else
                response = ParseTextResponse(request, webResponse);

            response.Id = request.Id;
            return response;
        }

        private Response ParseTextResponse(RESTRequest request, HttpWebResponse webResponse)
        {
            string rawBody = GetResponseBody(webResponse);
                
            Response response;
            if (request.GameRequest != null)
                response = ResponseParser.ParseGameResponse(ConnectionType.REST, request.GameRequest.IsCompressed, rawBody, request.GameRequest, null);
            else
                response = new RESTResponse(rawBody, (int) webResponse.StatusCode);
                
            response.Id = request.Id;
            return response;
        }
    }
}
