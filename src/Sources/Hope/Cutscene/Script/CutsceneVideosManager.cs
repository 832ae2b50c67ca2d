/*
 * Decides which cutscene videos need downloading and fetches them into CutsceneVideosCache. Init
 * must run first: it creates the cache and deletes cached videos that no cutscene still uses.
 * FetchPendingDownloads then requests a header for each cutscene that has a video URL. It queues
 * the videos that are not cached or are newer on the server, adds their sizes to
 * TotalDownloadSize, and raises a success or failure event. Download then fetches the queue one
 * file at a time, saving each to the cache before it starts the next, and raises DownloadSuccess
 * or DownloadFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TaltaTix.Backend;
using TaltaTix.Utilities;
using TaltaTix.IO;

namespace TaltaTix.Hope.Cutscene
{
    public class CutsceneVideosManager
    {
        /// <summary>
        /// Tracks one cutscene video through its header request and its file request; progress and
        /// data are read from the live request, so they read 0 and null until Download has started.
        /// </summary>
        private class DownloadItem
        {
            public readonly CutsceneIDs Cutscene;
            public readonly string VideoURL;
            public DownloadRequestResponse Header { get; private set; }
            public string ExceptionMessage { get; private set; }
            public long DownloadedBytes { get {
                    return request != null ? request.Response.DownloadedBytes : 0;
                } }
            public byte[] Data { get {
                    return request == null ? null : request.Response.RawBytes;
                } }

            private DownloadRequest request;
            private string absoluteURL;

            public DownloadItem(CutsceneIDs cutscene, string baseURL)
            {
                Cutscene = cutscene;
                VideoURL = Cutscene.GetVideoURL();
                if (!baseURL.EndsWith("/"))
                {
                    absoluteURL = string.Format("{0}/{1}", baseURL, VideoURL);
                }
                else
                {
                    absoluteURL = string.Format("{0}{1}", baseURL, VideoURL);
                }
            }

            public void DownloadHeader(Action<bool, DownloadItem> callback)
            {
                Singleton<FileDownloadService>.Instance.DownloadHeader(absoluteURL, (success, response) => {
                    OnHeaderDownloaded(success, response, callback);
                });
            }

            public void Download(Action<bool, DownloadItem> callback)
            {
                Singleton<FileDownloadService>.Instance.Download(absoluteURL, (success, response) => {
                    OnDownloaded(success, response, callback);
                });
                // The request is looked up after Download starts it, so that DownloadedBytes and
                // Data can follow its progress and result.
                request = Singleton<FileDownloadService>.Instance.GetFileDownloadRequest(absoluteURL);
            }

            private void OnHeaderDownloaded(bool success, DownloadRequestResponse response, Action<bool, DownloadItem> callback)
            {
                // Header comes only from the header request; the manager later reads its
                // ContentLength and LastModified.
                Header = response;
                ExceptionMessage = response.ExceptionMessage;
                if (callback != null)
                {
                    callback(success, this);
                }
            }

            private void OnDownloaded(bool success, DownloadRequestResponse response, Action<bool, DownloadItem> callback)
            {
                ExceptionMessage = response.ExceptionMessage;
                if (callback != null)
                {
                    callback(success, this);
                }
            }
        }

        private CutsceneVideosCache cache;
        /// <summary>
        /// headerDownloadings holds items whose header answer is still outstanding;
        /// pendingDownloads holds the files to fetch, and the one in progress stays at the head
        /// until it succeeds.
        /// </summary>
        private List<DownloadItem> headerDownloadings = new List<DownloadItem>();
        private Queue<DownloadItem> pendingDownloads = new Queue<DownloadItem>();
        private DownloadItem currentDownload;
        /// <summary>
        /// Bytes of files already finished; DownloadedSize adds the live count of the current file,
        /// so 3,000 finished plus 500 of the current file gives 3,500.
        /// </summary>
        private long finishedDownloadSize;

        public CutsceneVideosManager()
        {
        }

        public bool IsPendingDownloadsFetched { get; private set; }
        public bool IsDownloading { get; private set; }
        public long TotalDownloadSize { get; private set; }

        public long DownloadedSize { get {
                return finishedDownloadSize + currentDownloadSize;
            } }

        private long currentDownloadSize { get {
                return currentDownload != null ? currentDownload.DownloadedBytes : 0;
            } }

        public event Action FetchPendingDownloadSuccess;
        public event Action<string> FetchPendingDownloadFailed;

        public event Action DownloadSuccess;
        public event Action<string> DownloadFailed;

        public void Init()
        {
            cache = new CutsceneVideosCache();

            DeleteUnusedVideos();
        }

        public void FetchPendingDownloads()
        {
            var baseURL = MonoSingleton<TaltaTix.Backend.BackendService>.Instance.GetConnection(ConnectionType.GameServer).GetAssetBundleBaseURL();
            foreach (var cutscene in TAStringEnum<CutsceneIDs>.Members)
            {
                var download = new DownloadItem(cutscene, baseURL);
                // Cutscenes without a video URL are skipped and never counted.
                if (string.IsNullOrEmpty(download.VideoURL))
                {
                    continue;
                }

                download.DownloadHeader(OnHeaderDownloaded);
                headerDownloadings.Add(download);
            }

            // With nothing to check, success is raised at once, so callers waiting on the fetch
            // still get an answer.
            if (headerDownloadings.Count == 0) // There is no downloadable
            {
                OnAllHeadersDownloaded();
            }
        }

        public void Download()
        {
            IsDownloading = true;
            DownloadNextFile();
        }

        public string GetDownloadedFilePath(CutsceneIDs cutscene)
        {
            string filePath = null;

            var videoURL = cutscene.GetVideoURL();
            var cacheInfo = cache.GetInfo(videoURL);
            if (cacheInfo != null)
            {
                var absolutePath = DirectoryWrapper.GetAbsolutePath(cacheInfo.FilePath);
                filePath = "file://" + absolutePath;
            }

            return filePath;
        }

        private void OnHeaderDownloaded(bool success, DownloadItem download)
        {
            // Answers that arrive after the fetch has ended, for example after an earlier header
            // failed, are dropped quietly; an unknown item during the fetch is logged as an
            // assertion.
            if (IsPendingDownloadsFetched || !headerDownloadings.Contains(download))
            {
                if (!IsPendingDownloadsFetched) {
                    Debug.LogAssertion(string.Format("Unexpected video header download: {0}", download.Cutscene));
                }
                return;
            }

            headerDownloadings.Remove(download);

            if (success)
            {
                var cacheInfo = cache.GetInfo(download.VideoURL);
                // A video is queued when it has no valid cached file or the server's LastModified
                // is later than the stored one; an equal or older time keeps the cached copy.
                if (cacheInfo == null || download.Header.LastModified > cacheInfo.LastModified)
                {
                    TotalDownloadSize += download.Header.ContentLength;
                    pendingDownloads.Enqueue(download);
                }

                if (headerDownloadings.Count == 0) // No more headers to download
                {
                    OnAllHeadersDownloaded();
                }
            }
            else
            {
                // The first failed header ends the whole fetch: the check above ignores the
                // remaining answers, and no success event follows.
                headerDownloadings.Clear();
                IsPendingDownloadsFetched = true;
                if (FetchPendingDownloadFailed != null)
                {
                    FetchPendingDownloadFailed(download.ExceptionMessage);
                }
            }
        }

        private void DownloadNextFile()
        {
            if (pendingDownloads.Count > 0)
            {
                // Peek leaves the item at the head of the queue, so a failed file is retried when
                // Download is called again.
                currentDownload = pendingDownloads.Peek();
                currentDownload.Download(OnFileDownloaded);
            }
            else
            {
                OnAllFilesDownloaded();
            }
        }

        private void OnFileDownloaded(bool success, DownloadItem download)
        {
            if (download != currentDownload)
            {
                Debug.LogAssertion(string.Format("Unexpected video file download: {0}", download.Cutscene));
                return;
            }
            // Cleared before the bytes move into finishedDownloadSize, so DownloadedSize never
            // counts this file twice.
            currentDownload = null;

            if (success)
            {
                pendingDownloads.Dequeue();
                finishedDownloadSize += download.DownloadedBytes;
                cache.SaveFile(download.VideoURL, download.Data, download.Header.LastModified);
                DownloadNextFile();
            }
            else
            {
                // On failure IsDownloading stays true and the item stays queued; nothing retries
                // on its own.
                if (DownloadFailed != null)
                {
                    DownloadFailed(download.ExceptionMessage);
                }
            }
        }

        private void OnAllHeadersDownloaded()
        {
            IsPendingDownloadsFetched = true;
            if (FetchPendingDownloadSuccess != null)
            {
                FetchPendingDownloadSuccess();
            }
        }

        private void OnAllFilesDownloaded()
        {
            IsDownloading = false;

            if (DownloadSuccess != null)
            {
                DownloadSuccess();
            }
        }

        private void DeleteUnusedVideos()
        {
            // The URL list is a copy, so cache entries can be deleted while it is walked; any URL
            // that is still left after removing every cutscene's URL is deleted.
            var cachedURLs = cache.GetCachedURLs().ToList();
            foreach (var cutscene in TAStringEnum<CutsceneIDs>.Members)
            {
                var url = cutscene.GetVideoURL();
                cachedURLs.Remove(url);
            }

            foreach (var url in cachedURLs)
            {
                cache.DeleteFile(url);
            }
        }
    }
}
