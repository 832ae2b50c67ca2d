/*
 * Drives request and response traffic for one backend connection on top of a TCPConnection, or an
 * SSLConnection when the connection is set to SSL. OnEvent runs on the TCP worker thread and turns
 * network events into Responses in responseQueue. Update handles at most one such response per
 * call, then sends the head of requestQueue once the server's info response has arrived. Requests
 * go out one at a time: only the head is sent, and it leaves the queue when a response is matched
 * to it or a fatal code arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Backend.TCP;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Backend
{
    internal class TCPService
    {
        /// <summary>
        /// OnEvent produces 1003, 1007, 1008 and 1009 for connection failure, server disconnect,
        /// stream error and client disconnect, so each of these local connection events takes the
        /// fatal path in Update.
        /// </summary>
        private static readonly HashSet<int> fatalErrors = new HashSet<int> { 
			1002,
			1003, // Connection failed
			1008, // Read/Write socket error
			1007, // Server disconnected
			503,  // Service unavailable
			1006,
			1004,
			1009  // Client disconnect
		};

        private readonly Dictionary<string, Type> serverEventDataTypes;
        /// <summary>
        /// Filled from the TCP worker thread and drained by Update, one response per call.
        /// </summary>
        private readonly ConcurrentRingBuffer<Response> responseQueue = new ConcurrentRingBuffer<Response>(4);
        private readonly TCPConnection tcpConnection;
        private readonly Connection connection;
        private event Action<ConnectionType, NetworkEvent, object> networkEventHandler;

        private readonly Queue<Request> requestQueue = new Queue<Request>();
        /// <summary>
        /// Elapsed milliseconds the head request must pass before the next OnMessageDelayed; reset
        /// to 0 whenever a success or error response is handled.
        /// </summary>
        private float delayTimeout;
        /// <summary>
        /// Set by the server's info response; IsConnected, and so sending, stays false until it
        /// arrives.
        /// </summary>
        private bool receivedWelcome;

        const float timeoutDelayIntervalMS = 1000f;

        public TCPService(Connection connection, Action<ConnectionType, NetworkEvent, object> eventHandler)
        {
            if (connection.SSL)
            {
                this.tcpConnection = new SSLConnection(connection, connection.SSLCertificate, OnEvent);
            }
            else
            {
                this.tcpConnection = new TCPConnection(connection, OnEvent);
            }

            this.connection = connection;
            this.networkEventHandler = eventHandler;

            this.serverEventDataTypes = new Dictionary<string, Type>();
        }

        internal void Connect()
        {
            this.tcpConnection.Connect(this.connection.Host, this.connection.Port);
            // Cleared so no request is sent until the new connection's info response arrives.
            this.receivedWelcome = false;
        }

        internal void Disconnect()
        {
            this.tcpConnection.Disconnect();
            // Registered event types are dropped, so they must be registered again before server
            // events on the next connection are parsed.
            this.serverEventDataTypes.Clear();
        }

        internal bool IsConnected()
        {
            return this.tcpConnection.IsConnected() && this.receivedWelcome;
        }

        internal void SetServerEventDataType(string eventAction, Type type)
        {
            UnityEngine.Debug.Assert(!this.serverEventDataTypes.ContainsKey(eventAction), "Server Event Type already registerd: " + eventAction);
            // Dictionary.Add also throws on a duplicate key.
            this.serverEventDataTypes.Add(eventAction, type);
        }

        internal void Enqueue(Request request)
        {
            lock (this.requestQueue)
            {
                this.requestQueue.Enqueue(request);
            }
        }

        internal void SetConnectionUUID(string uuid)
        {
            this.tcpConnection.SetConnectionUUID(uuid);
        }

        internal void Update()
        {
            Response response;
            if (this.responseQueue.TryDequeue(out response))
            {
                switch (response.Type)
                {
                    case MessageType.ResponseSuccess:
                    case MessageType.ResponseError:
                        // A fatal code drops the head request without calling its OnResponse and
                        // reports OnFatalError with the response.
                        if (fatalErrors.Contains(response.StatusCode))
                        {
                            BackendLogger.Log(this.connection.Type, response.IsSuccess ? Log.LogLevel.Debug : Log.LogLevel.Error, $"{response.ExceptionMessage} {response.Raw}");
                            lock (this.requestQueue)
                            {
                                if (this.requestQueue.Count > 0)
                                    this.requestQueue.Dequeue();
                            }
                            this.networkEventHandler(this.connection.Type, NetworkEvent.OnFatalError, response);
                        }
                        else
                        {
                            // A non-fatal response with no pending request has nothing to complete
                            // and is reported as fatal.
                            if (this.requestQueue.Count == 0)
                            {
                                Log.ValriVex.LogError(Log.LogChannel.Backend, $"{response.ExceptionMessage} {response.Raw}");
                                this.networkEventHandler(this.connection.Type, NetworkEvent.OnFatalError, response);
                            }
                            else
                            {
                                BackendLogger.Log(this.connection.Type, response.IsSuccess ? Log.LogLevel.Debug : Log.LogLevel.Error, response.Raw);
                                UnityEngine.Debug.AssertFormat(this.requestQueue.Count > 0, "Requests queue is empty: [{0}]: {1}", response.Type, response.Raw);
                                UnityEngine.Debug.Assert(this.requestQueue.Peek().ValidateResponse(response), "Request validation failed!");
                                Request completedRequest;
                                lock (this.requestQueue)
                                {
                                    // The head is removed before OnResponse runs, so the next
                                    // request can be sent on a later Update.
                                    completedRequest = this.requestQueue.Dequeue();
                                }
                                completedRequest.OnResponse(response);
                                this.networkEventHandler(this.connection.Type, NetworkEvent.OnMessageReceived, response);
                            }
                        }
                        this.delayTimeout = 0f;
                        break;
                    case MessageType.DebugLog:
                        BackendLogger.Log(this.connection.Type, response.Raw);
                        break;
                    case MessageType.ResponseInfo:
                        BackendLogger.LogFormat(this.connection.Type, "RESPONSE_INFO: {0}", response.Raw);
                        var resInfo = response as ResponseInfo;
                        // The info response is the welcome: keep-alive starts only if its
                        // supported clients include Application.version; otherwise a
                        // ForceUpdateResponse is reported as fatal.
                        this.receivedWelcome = true;

                        bool supportsClient = resInfo.SupportedClients.Contains(Application.version);

                        if (supportsClient)
                        {
                            this.tcpConnection.EnableKeepAlive();
                            this.networkEventHandler(this.connection.Type, NetworkEvent.OnConnected, response);
                        }
                        else
                        {
                            Response responseError = new ForceUpdateResponse(response);
                            this.networkEventHandler(this.connection.Type, NetworkEvent.OnFatalError, responseError);
                        }
                        break;
                    case MessageType.ServerEvent:
                        BackendLogger.LogFormat(this.connection.Type, "SERVER_EVENT: {0}", response.Raw);
                        this.networkEventHandler(this.connection.Type, NetworkEvent.OnServerEvent, response);
                        break;
                    default:
                        UnityEngine.Debug.AssertFormat(false, "Invalid response type: {0}!", response.Type);
                        break;
                }
            }

            if (this.IsConnected() && this.requestQueue.Count > 0)
            {
                var request = this.requestQueue.Peek();
                if (request.Status == RequestStatus.Idle)
                {
                    request.OnSent();
                    this.tcpConnection.SendMessage(request);
                }

                // Example: with MaxTCPDelayMS 3000 and delayTimeout 0, a request pending for 3200
                // ms raises OnMessageDelayed and moves delayTimeout to 4200. Notices then repeat
                // about once per second until a response resets it.
                if (request.Status == RequestStatus.Pending && request.ElapsedTimeMS > this.connection.MaxTCPDelayMS && request.ElapsedTimeMS > this.delayTimeout)
                {
                    this.delayTimeout = request.ElapsedTimeMS + timeoutDelayIntervalMS;
                    this.networkEventHandler(this.connection.Type, NetworkEvent.OnMessageDelayed, request.ElapsedTimeMS);
                }
            }
        }

        /// <summary>
        /// Runs on the TCP worker thread, so it only enqueues responses and Update acts on them.
        /// OnConnected is ignored because the connection counts only after the info response.
        /// </summary>
        private void OnEvent(NetworkEvent type, string data, Message message)
        {
            switch (type)
            {
                case NetworkEvent.OnConnected:
                    break;
                case NetworkEvent.OnConnectionFailed:
                    this.responseQueue.Enqueue(ResponseError.CreateCustomError(1003, data, null));
                    break;
                case NetworkEvent.OnServerDisconnected:
                    this.responseQueue.Enqueue(ResponseError.CreateCustomError(1007, data, null));
                    break;
                case NetworkEvent.OnStreamError:
                    this.responseQueue.Enqueue(ResponseError.CreateCustomError(1008, data, null));
                    break;
                case NetworkEvent.OnClientDisconnected:
                    this.responseQueue.Enqueue(ResponseError.CreateCustomError(1009, data, null));
                    break;
                case NetworkEvent.OnMessageSent:
                    // Keep-alive sends are logged only when DisplayKeepAliveMessage is set.
                    if (this.connection.DisplayKeepAliveMessage || !(message is KeepAlive))
                    {
                        this.responseQueue.Enqueue(DebugResponse.Create($"Message Sent: {data}"));
                    }
                    break;
                case NetworkEvent.OnMessageReceived:
                    Request request;
                    lock (this.requestQueue)
                    {
                        // The head request and the welcome flag are given to the parser as context
                        // for this line.
                        request = this.requestQueue.Count > 0 ? this.requestQueue.Peek() : null;
                    }
                    Response response = ResponseParser.ParseResponse(this.connection.Type, this.connection.Compression, data, request, this.receivedWelcome, this.serverEventDataTypes);
                    // Keep-alive replies never reach responseQueue, so they neither complete nor
                    // remove the head request.
                    if (response.ActionName == "keep_alive")
                    {
                        if (this.connection.DisplayKeepAliveMessage)
                        {
                            Debug.LogFormat("[{0}] {1}", this.connection.Type, response.Raw);
                        }
                    }
                    else
                    {
                        this.responseQueue.Enqueue(response);
                    }
                    break;
                default:
                    UnityEngine.Debug.Assert(false, "Invalid TCP type!");
                    break;
            }
        }
    }
}
