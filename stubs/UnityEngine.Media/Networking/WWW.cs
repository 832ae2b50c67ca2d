// Stand-in for Unity's WWW: a real HTTP GET (System.Net.Http) run in the background; the coroutine that yields it
// resumes when it has finished. error holds the failure ("404 Not Found", or the exception's message).
// LoadFromCacheOrDownload serves a cached version (Caching) without a request and stores what it downloads.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly string url;
        private readonly Task<byte[]> download;
        private long received;
        private long expected = -1;
        private string failure;
        private AssetBundle bundle;

        public WWW(string url) : this(url, null)
        {
        }

        private WWW(string url, string cachePath)
        {
            this.url = url;
            // A cached version is read from disk here in the constructor, so the WWW is already
            // done when it is returned and no request is made. Unity's LoadFromCacheOrDownload
            // still finishes asynchronously.
            download = cachePath != null && File.Exists(cachePath)
                ? Task.FromResult(File.ReadAllBytes(cachePath))
                : Task.Run(() => Fetch(cachePath));
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            return new WWW(url, Caching.PathFor(url, hash));
        }

        public bool isDone
        {
            get { return download.IsCompleted; }
        }

        public float progress
        {
            get
            {
                long total = Interlocked.Read(ref expected);
                return isDone ? 1f : total > 0 ? Math.Min(1f, Interlocked.Read(ref received) / (float)total) : 0f;
            }
        }

        public int bytesDownloaded
        {
            get { return (int)Interlocked.Read(ref received); }
        }

        public string error
        {
            get { return isDone ? failure : null; }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!isDone || failure != null || download.Result == null)
                {
                    return null;
                }
                return bundle ?? (bundle = AssetBundle.FromBytes(Caching.BundleName(url), download.Result));
            }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        private async Task<byte[]> Fetch(string cachePath)
        {
            try
            {
                using (HttpResponseMessage response = await Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return null;
                    }
                    Interlocked.Exchange(ref expected, response.Content.Headers.ContentLength ?? -1);
                    using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                    using (MemoryStream data = new MemoryStream())
                    {
                        byte[] buffer = new byte[16384];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                        {
                            data.Write(buffer, 0, read);
                            Interlocked.Add(ref received, read);
                        }
                        byte[] bytes = data.ToArray();
                        if (cachePath != null)
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
                            File.WriteAllBytes(cachePath, bytes);
                        }
                        return bytes;
                    }
                }
            }
            catch (Exception e)
            {
                failure = e is OperationCanceledException ? "Request aborted" : e.Message;
                return null;
            }
        }
    }
}
