/*
 * Downloads files over REST through BackendService and merges concurrent requests for the same
 * URL. The first Download call for a URL starts a request; later calls before it finishes only add
 * their handler, and every collected handler is called once when the download ends and then
 * dropped. When a lastModified time is given, a HEAD request runs first and the body is fetched
 * only if the server copy is newer. Full GET requests are tracked by URL while they run, so
 * callers can read download progress through GetFileDownloadRequest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TaltaTix.Log;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Backend
{
    public class FileDownloadService : Singleton<FileDownloadService>
    {
        public delegate void FileDownloadHandler(bool success, DownloadRequestResponse response);

        /// <summary>
        /// Handlers waiting for each URL; a key being present means a download for that URL is
        /// already under way.
        /// </summary>
        private Dictionary<string, List<FileDownloadHandler>> downloadCallbackDict = new Dictionary<string, List<FileDownloadHandler>>();
        /// <summary>
        /// Full GET requests in flight, by URL; HEAD requests are never stored here.
        /// </summary>
        private Dictionary<string, DownloadRequest> downloadRequestDict = new Dictionary<string, DownloadRequest>();

        public FileDownloadService()
        {
        }

        public void Download(string url, FileDownloadHandler downloadCallback, DateTime? lastModified = null, Encoding encoding = null)
        {
            // This check has to come before AddDownloadCallback, which creates the key; a URL that
            // already has waiting handlers does not start a second download.
            if (!this.downloadCallbackDict.ContainsKey(url))
            {
                if (lastModified != null)
                {
                    this.DownloadFile(url, lastModified.Value, encoding);
                }
                else
                {
                    this.DownloadFile(url, encoding);
                }
            }

            // The same delegate instance is only added once per URL.
            this.AddDownloadCallback(url, downloadCallback);
        }

        public void DownloadHeader(string url, FileDownloadHandler callback)
        {
            // A single header request that bypasses the URL merging and tracking done for
            // downloads; the handler gets the outcome directly.
            this.DownloadHeader(url,
                response =>
                {
                    DownloadRequestResponse downloadResponse = this.GetDownloadRequestResponse(response);
                    callback?.Invoke(downloadResponse.IsSuccess, downloadResponse);
                });
        }

        public DownloadRequest GetFileDownloadRequest(string url)
        {
            DownloadRequest request;
            // Returns null when no full download is running for this URL, including after it
            // finished or during the HEAD step.
            this.downloadRequestDict.TryGetValue(url, out request);
            return request;
        }

        private void DownloadHeader(string url, Action<Response> callback)
        {
            var request = new DownloadRequest(url, callback);
            request.Method = RestMethod.Head;
            MonoSingleton<BackendService>.Instance.SendRequestImmediately(request);
        }

        private void DownloadFile(string url, DateTime lastModified, Encoding encoding)
        {
            // The HEAD response decides in CheckForDownload whether the body is needed.
            this.DownloadHeader(url, response => this.CheckForDownload(url, lastModified, encoding, response));
        }

        private void CheckForDownload(string url, DateTime lastModified, Encoding encoding, Response response)
        {
            var dlResponse = response as DownloadRequestResponse;
            // The server time is converted to UTC before comparing, so lastModified must be given
            // in UTC for the check to mean anything. A successful HEAD with a server time no later
            // than lastModified reports success with the header response, and no body is fetched.
            if (response.IsSuccess && dlResponse.LastModified.ToUniversalTime() <= lastModified)
            {
                this.PerformDownloadCallback(url, true, dlResponse);
            }
            else
            {
                // A failed HEAD request, or a newer server file, falls through to a full download.
                this.DownloadFile(url, encoding);
            }
        }

        private void DownloadFile(string url, Encoding encoding)
        {
            var request = new DownloadRequest(url, response => this.OnFileDownloaded(url, response));
            request.SetEncoding(encoding);
            MonoSingleton<BackendService>.Instance.SendRequestImmediately(request);
            // Tracking lets callers watch DownloadedBytes on the request's Response while the body
            // is read.
            this.downloadRequestDict[url] = request; // Store to track download progress
        }

        private void OnFileDownloaded(string url, Response response)
        {
            // Without waiting handlers there is no one to notify, so the result is dropped.
            if (!this.downloadCallbackDict.ContainsKey(url))
            {
                // We didn't request file from here or we already gave feedback
                return;
            }

            DownloadRequestResponse dlResponse = this.GetDownloadRequestResponse(response);

            bool success = false;
            // Success needs both a successful status and a download response; only unsuccessful
            // statuses are logged.
            if (response.IsSuccess && dlResponse != null)
            {
                success = true;
            }
            else if (!response.IsSuccess)
            {
                ValriVex.LogError(LogChannel.Backend, $"File download failed, url: {url}, code: {response?.StatusCode}, error: {response?.ExceptionMessage}");
            }
            this.PerformDownloadCallback(url, success, dlResponse);
        }

        private void AddDownloadCallback(string url, FileDownloadHandler callback)
        {
            if (!this.downloadCallbackDict.ContainsKey(url))
            {
                this.downloadCallbackDict[url] = new List<FileDownloadHandler>();
            }

            if (!this.downloadCallbackDict[url].Contains(callback))
            {
                this.downloadCallbackDict[url].Add(callback);
            }
        }

        private void PerformDownloadCallback(string url, bool success, DownloadRequestResponse response)
        {
            // Tracking is removed before the early return, so a finished download is never left in
            // the tracking dictionary.
            this.downloadRequestDict.Remove(url); // Download done, remove from tracking dict
            if (!this.downloadCallbackDict.ContainsKey(url))
            {
                return;
            }

            foreach (FileDownloadHandler callback in this.downloadCallbackDict[url])
            {
                callback?.Invoke(success, response);
            }
            // Removing the entry lets the next Download for this URL start a fresh request.
            this.downloadCallbackDict.Remove(url);
        }

        private DownloadRequestResponse GetDownloadRequestResponse(Response response)
        {
            // A non-download response, such as an error, is copied into a new
            // DownloadRequestResponse with its status code, exception message and raw body, so
            // handlers always get the download type.
            DownloadRequestResponse downloadResponse = response as DownloadRequestResponse;
            if (downloadResponse == null)
            {
                Debug.Assert(response != null, "Response should never be null");
                downloadResponse = new DownloadRequestResponse();
                downloadResponse.ParseResponse(response);
            }

            return downloadResponse;
        }
    }
}
