/*
 * Runs one line-based TCP client connection on a background worker thread. Connect starts the
 * worker, which opens the socket over IPv4 first and then IPv6. It then loops every 100 ms: it
 * writes at most one queued request, drains incoming text and splits it on CRLF, sends a
 * keep-alive when due, and checks whether the peer has closed. Other threads only touch the
 * request ring buffer and the volatile flags. Disconnect just sets threadTerminated, and the
 * worker closes the socket itself. Outcomes are reported through the OnEvent callback, which runs
 * on the worker thread.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TaltaTix.Utilities;

namespace TaltaTix.Backend.TCP
{
    public class TCPConnection
    {
        public delegate void OnEvent(NetworkEvent type, string data, Message message);
        private event TCPConnection.OnEvent eventCallback;
        protected string host;
        protected int port;
        protected Socket socket;
        protected NetworkStream stream;
        protected readonly Connection connection;
        /// <summary>
        /// Size of each read chunk; a longer incoming message spans several reads and is joined in
        /// builder.
        /// </summary>
        private const int BUFFER_SIZE = 16384; // 16 kB
        private const int ThreadSleepTimeoutMS = 100;
        private const string delimeter = "\r\n";
        /// <summary>
        /// Hands requests from caller threads to the worker, which removes one per loop pass, so
        /// each pass sends at most one request.
        /// </summary>
        private readonly ConcurrentRingBuffer<Request> requestQueue = new ConcurrentRingBuffer<Request>(4);
        /// <summary>
        /// Reused for every keep-alive; Disconnect also strips its UUID, so each new connection
        /// must set it again.
        /// </summary>
        private readonly KeepAlive keepAliveMessage;
        private readonly byte[] readBuffer = new byte[BUFFER_SIZE];
        /// <summary>
        /// Holds received text across loop passes until the buffered data ends with the delimiter.
        /// </summary>
        private readonly StringBuilder builder = new StringBuilder(BUFFER_SIZE);
        private Stopwatch keepAliveWatch;
        private bool isKeepAliveEnabled;
        private Thread workerThread;
        /// <summary>
        /// Volatile because the worker writes these flags while other threads read them, or set
        /// threadTerminated to stop the loop.
        /// </summary>
        private volatile bool connected;
        private volatile bool threadTerminated;

        public TCPConnection(Connection connection, TCPConnection.OnEvent callback)
        {
            this.eventCallback = callback;
            this.connection = connection;
            this.keepAliveWatch = new Stopwatch();
            this.keepAliveMessage = new KeepAlive(connection.Type, null);
        }

        public void Connect(string host, int port)
        {
            UnityEngine.Debug.Assert(!this.connected, "Already connected, disconnect first!");
            this.host = host;
            this.port = port;
            // Keep-alive stays off for the new connection until EnableKeepAlive is called.
            this.isKeepAliveEnabled = false;
            this.threadTerminated = false;
            this.workerThread = new Thread(this.TCPWorker);
            this.workerThread.IsBackground = true;
            this.workerThread.Start();
        }

        public void Disconnect()
        {
            this.keepAliveMessage.Reset();
            this.keepAliveMessage.RemoveUUID();
            // Only signals the worker: the socket is shut down and closed on the worker thread
            // after its current pass, which may include up to 100 ms of sleep, and
            // OnClientDisconnected follows.
            this.threadTerminated = true;
        }

        public void SetConnectionUUID(string uuid)
        {
            UnityEngine.Debug.Assert(!this.keepAliveMessage.ApiParameters.ContainsKey(uuid), "UUID is already set!");
            this.keepAliveMessage.AddUUID(uuid);
        }

        public bool IsConnected()
        {
            // connected is checked first and is set only after the worker assigns socket, so
            // socket is not read while it is still null.
            return this.connected && this.socket.Connected;
        }

        public void EnableKeepAlive()
        {
            this.isKeepAliveEnabled = true;
        }

        public void SendMessage(Request message)
        {
            this.requestQueue.Enqueue(message);
        }

        protected virtual void CreateStream()
        {
            // Passing true makes the stream own the socket, so closing the stream closes the
            // socket too. The method is virtual so a subclass can supply another stream; the read
            // and write paths go through GetStream and IsStreamDataAvailable rather than this
            // field.
            this.stream = new NetworkStream(this.socket, true);
        }

        protected virtual System.IO.Stream GetStream()
        {
            return this.stream;
        }

        protected virtual bool IsStreamDataAvailable()
        {
            return this.stream.DataAvailable;
        }

        private void UpdateKeepAlive()
        {
            if (this.isKeepAliveEnabled)
            {
                // The interval is in seconds, so 30 means 30000 ms. ReadStream also restarts the
                // watch whenever a complete batch arrives, so a keep-alive goes out only after
                // that long without incoming messages or another keep-alive.
                if (this.keepAliveWatch.ElapsedMilliseconds > this.connection.KeepAliveIntervalS * 1000)
                {
                    this.keepAliveWatch.Restart();
                    // Reset before each send because the same KeepAlive object is reused.
                    this.keepAliveMessage.Reset();
                    this.WriteRequestToStream(this.keepAliveMessage);
                }
            }
        }

        private void UpdateRequestQueue()
        {
            Request message;
            if (this.requestQueue.TryDequeue(out message))
            {
                this.WriteRequestToStream(message);
            }
        }

        private void WriteRequestToStream(Request request)
        {
            try
            {
                // Any failure in serializing or writing is reported as OnStreamError, which
                // RaiseEvent follows with Disconnect, ending the worker loop.
                string message = request.Serialize(this.connection);

                System.IO.Stream stream = this.GetStream();
                // Each request goes out as one ASCII line ended by CRLF; Encoding.ASCII turns
                // characters outside ASCII into '?'.
                byte[] bytes = Encoding.ASCII.GetBytes(message + delimeter);
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
                this.RaiseEvent(NetworkEvent.OnMessageSent, message, request);
            }
            catch (Exception e)
            {
                this.RaiseEvent(NetworkEvent.OnStreamError, data: e.ToString(), message: request);
            }
        }

        private void ReadStream()
        {
            System.IO.Stream stream = this.GetStream();
            if (stream.CanRead)
            {
                int numberOfBytesRead = 0;

                // Reads until the stream reports no pending bytes; a message still in transit
                // stays partly in builder for a later pass.
                while (this.IsStreamDataAvailable())
                {
                    numberOfBytesRead = stream.Read(this.readBuffer, 0, this.readBuffer.Length);
                    string messageReceived = Encoding.ASCII.GetString(this.readBuffer, 0, numberOfBytesRead);
                    this.builder.Append(messageReceived);
                }
            }
            else
            {
                this.RaiseEvent(NetworkEvent.OnStreamError);
            }

            if (this.builder.Length > 0)
            {
                string sentBuilder = this.builder.ToString();

                // Text is dispatched only when the buffer ends on a delimiter, so a partial
                // trailing message is never emitted. If a batch ends mid-message, every message in
                // it waits until a later batch ends on a delimiter.
                if (sentBuilder.EndsWith(delimeter))
                {
                    this.keepAliveWatch.Restart();
                    // Example: a buffer of a, CRLF, b, CRLF splits into "a", "b" and a trailing
                    // empty string. That empty entry, and any produced by consecutive delimiters,
                    // is skipped below.
                    string[] splitMessages = this.builder.ToString().Split(new string[] { delimeter }, StringSplitOptions.None);

                    for (int i = 0; i < splitMessages.Length; ++i)
                    {
                        // The following is the End-Of-Line handling, which will split
                        // messages by the Carriage Return (\r) and Line Feed (\n) characters.
                        if (string.IsNullOrEmpty(splitMessages[i]))
                        {
                            continue;
                        }

                        // This is a single message
                        this.RaiseEvent(NetworkEvent.OnMessageReceived, splitMessages[i]);
                    }

                    // Clearing only after a full dispatch keeps partial data for the next pass.
                    this.builder.Length = 0;
                }
            }
        }

        private void TCPWorker()
        {
            try
            {
                // IPv4 is tried first; any exception falls through to a second attempt over IPv6
                // before the connection is reported as failed.
                this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                this.socket.Connect(this.host, this.port);

                this.connected = true;
                this.CreateStream();

                this.RaiseEvent(NetworkEvent.OnConnected);
            }
            catch (Exception)
            {
                try
                {
                    this.socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
                    this.socket.Connect(this.host, this.port);

                    this.connected = true;
                    this.CreateStream();

                    this.RaiseEvent(NetworkEvent.OnConnected);
                }
                catch (Exception e)
                {
                    this.RaiseEvent(NetworkEvent.OnConnectionFailed, data: e.ToString());
                    // Skips the loop below, but cleanup still runs, so OnConnectionFailed is
                    // followed by OnClientDisconnected.
                    this.threadTerminated = true;
                }
            }

            while (!this.threadTerminated)
            {
                // Each pass sends one request, reads, maybe sends a keep-alive, sleeps, then
                // checks the peer. A read exception becomes OnStreamError, which stops the loop
                // through Disconnect.
                this.UpdateRequestQueue();
                try
                {
                    this.ReadStream();
                }
                catch (Exception e)
                {
                    this.RaiseEvent(NetworkEvent.OnStreamError, data: e.ToString());
                }
                this.UpdateKeepAlive();

                Thread.Sleep(TCPConnection.ThreadSleepTimeoutMS);

                // OnServerDisconnected also calls Disconnect, so this ends the loop after the
                // current pass.
                if (!this.IsSocketConnected())
                {
                    this.RaiseEvent(NetworkEvent.OnServerDisconnected);
                }
            }

            try
            {
                // Shutdown runs only while still connected, but Close runs either way. The finally
                // block resets state so a later Connect starts with an empty receive buffer.
                if (this.connected && this.IsSocketConnected())
                {
                    this.socket.Shutdown(SocketShutdown.Both);
                    UnityEngine.Debug.LogFormat("[{0}] Socket shutted down.", this.connection.Type);
                }

                this.socket.Close();
                UnityEngine.Debug.LogFormat("[{0}] Socket closed.", this.connection.Type);
            }
            catch (Exception e)
            {
                this.RaiseEvent(NetworkEvent.OnStreamError, data: e.ToString());
                UnityEngine.Debug.LogErrorFormat("[{0}] Socket shutdown error: {1}.", this.connection.Type, e);
            }
            finally
            {
                this.connected = false;
                this.builder.Length = 0;
                this.RaiseEvent(NetworkEvent.OnClientDisconnected);
            }
        }

        private bool IsSocketConnected()
        {
            try
            {
                // Poll with a 1 microsecond wait returns true when data is readable or the
                // connection has closed or reset. Readable with zero bytes available therefore
                // means the peer closed; a SocketException also counts as disconnected.
                return !(this.socket.Poll(1, SelectMode.SelectRead) && this.socket.Available == 0);
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private void RaiseEvent(NetworkEvent type, string data = null, Message message = null)
        {
            // Runs on the worker thread. The two error-type events also stop the worker, and any
            // other event type throws.
            switch (type)
            {
                // These event types are passed on to the callback
                case NetworkEvent.OnConnected:
                case NetworkEvent.OnConnectionFailed:
                case NetworkEvent.OnClientDisconnected:
                case NetworkEvent.OnMessageSent:
                case NetworkEvent.OnMessageReceived:
                    this.eventCallback(type, data, message);
                    break;

                // These two event types are passed on to the callback and also terminate the thread
                case NetworkEvent.OnServerDisconnected:
                case NetworkEvent.OnStreamError:
                    this.eventCallback(type, data, message);
                    this.Disconnect();
                    break;

                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
    }
}
