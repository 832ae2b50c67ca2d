/*
 * Base for every outgoing request, tracking its lifecycle and round-trip time. OnSent moves it
 * from Inactive to Pending and starts the stopwatch; OnResponse moves it to Finished, stamps the
 * elapsed time on the response and calls the response callback. Reset returns it to Inactive so it
 * can be sent again.
 */
using System;
using System.Diagnostics;
using System.Net;

namespace TaltaTix.Backend
{
    public abstract class Request : Message
    {
        public abstract Channel Channel { get; }

        public RequestStatus Status { get; private set; }

        public Action<Response> ResponseCallback { get; private set; }

        /// <summary>
        /// Lets a subclass build its own Response from the HttpWebResponse; DownloadRequest sets
        /// one.
        /// </summary>
        public CustomResponseParser ResponseParser { get; protected set; }

        protected Request(Action<Response> response)
        {
            this.ResponseCallback = response;
            this.Status = RequestStatus.Inactive;
            this.watch = new Stopwatch();
        }

        public abstract string Serialize(Connection connection);

        public void AddResponseCallback(Action<Response> callback)
        {
            // Callbacks combine into one multicast delegate, so each added callback is called on
            // every response.
            this.ResponseCallback += callback;
        }

        public void ClearResponseCallback()
        {
            this.ResponseCallback = null;
        }

        public long ElapsedTimeMS
        {
            get
            {
                return this.watch.ElapsedMilliseconds;
            }
        }

        public virtual void Reset()
        {
            this.Status = RequestStatus.Inactive;
            // Stopwatch.Start adds onto earlier time unless it is reset, so without Reset a resent
            // request would report the combined time of both sends.
            this.watch.Reset();
        }

        internal void OnSent()
        {
            this.Status = RequestStatus.Pending;
            this.watch.Start();
        }

        internal void OnResponse(Response response)
        {
            this.Status = RequestStatus.Finished;
            this.watch.Stop();
            response.ElapsedTimeMS = this.watch.ElapsedMilliseconds;

            if (this.ResponseCallback != null)
            {
                this.ResponseCallback(response);
            }
        }

        internal virtual bool ValidateResponse(Response response)
        {
            // By default no response is accepted; subclasses override this to match responses to
            // themselves.
            return false;
        }

        private Stopwatch watch;

        public delegate Response CustomResponseParser(Request request, HttpWebResponse webResponse);
    }
}
