/*
 * Holds the outcome of a download: raw bytes, decoded text, headers and progress. The HTTP
 * overload resets state, reads the body in fixed-size chunks while counting DownloadedBytes, and
 * decodes it; the other overload only copies error fields from a plain Response.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace TaltaTix.Backend
{
    public class DownloadRequestResponse : RESTResponse
    {
        private const int downloadBufferSize = 4096;

        public bool IsStarted { get; private set; }
        public bool IsEnded { get; private set; }
        public byte[] RawBytes { get; private set; }
        public DateTime LastModified { get; private set; }
        public long ContentLength { get; private set; }
        public long DownloadedBytes { get; private set; }
        public bool IsDownloaded { get; private set; }

        public DownloadRequestResponse() : base(null, 0)
        {
        }

        /// <summary>
        /// Used for failures that never produced an HttpWebResponse; it copies the error fields and
        /// leaves the download data cleared.
        /// </summary>
        public void ParseResponse(Response errorResponse)
        {
            this.Reset();
            this.StatusCode = errorResponse.StatusCode;
            this.ExceptionMessage = errorResponse.ExceptionMessage;
            this.Raw = errorResponse.Raw;
        }

        public void ParseResponse(int statusCode, HttpWebResponse webResponse, Encoding encoding)
        {
            this.Reset();
            this.StatusCode = statusCode;
            this.IsStarted = true;

            // Headers and the body are read only for successful statuses; otherwise only the
            // status description is kept.
            if (this.IsSuccess)
            {
                this.LastModified = webResponse.LastModified;
                // HttpWebResponse reports -1 here when the server sends no content length.
                this.ContentLength = webResponse.ContentLength;

                this.RawBytes = this.GetRawBytes(webResponse);
                if (encoding == null)
                {
                    // The encoding is picked in order: the caller's encoding, then the server's
                    // character set, then UTF-8.
                    encoding = string.IsNullOrEmpty(webResponse.CharacterSet)
                        ? Encoding.UTF8
                        : Encoding.GetEncoding(webResponse.CharacterSet);
                }
                this.Raw = encoding.GetString(this.RawBytes);
                // A HEAD response counts as started and ended but not downloaded.
                this.IsDownloaded = webResponse.Method != "HEAD";
            }
            else
            {
                this.ExceptionMessage = webResponse.StatusDescription;
            }

            this.IsEnded = true;
        }

        private void Reset()
        {
            this.IsEnded = false;
            this.RawBytes = null;
            this.Raw = null;
            this.LastModified = DateTime.MinValue;
            this.ContentLength = 0;
            this.DownloadedBytes = 0;
            this.IsDownloaded = false;
        }

        private byte[] GetRawBytes(HttpWebResponse webResponse)
        {
            byte[] data;
            using (Stream webStream = webResponse.GetResponseStream())
            using (MemoryStream memStream = new MemoryStream())
            {
                byte[] buffer = new byte[downloadBufferSize];
                int downloadedBytes;
                // Reads up to 4096 bytes at a time; DownloadedBytes grows by each chunk, for
                // example 4096, then 8192, then 10000 for a 10000-byte body when every read fills
                // the buffer.
                while ((downloadedBytes = webStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    memStream.Write(buffer, 0, downloadedBytes);
                    this.DownloadedBytes += downloadedBytes;
                }
                data = memStream.ToArray();
            }

            return data;
        }
    }
}
