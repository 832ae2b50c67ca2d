/*
 * Routes requests to the REST service or to one TCP service per connection type, and pumps all of
 * them each frame. Enqueue sends plain REST requests and HTTP-channel game requests to the REST
 * queue, converting game requests with their connection settings, and sends TCP game requests and
 * chat requests to the TCP service for their type. TCP services are created lazily by Connect and
 * kept after Disconnect, so reconnecting reuses them. Enqueueing TCP traffic, setting event data
 * types or setting a UUID before Connect has run for that type throws KeyNotFoundException. The
 * connection table is the same instance BackendService fills.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using TaltaTix.Backend.TCP;
using TaltaTix.Utilities;

namespace TaltaTix.Backend
{
    // Handles communication with HTTP and TCP services
    internal class MessageCenter
    {
        private readonly Dictionary<ConnectionType, Connection> connections;

        // HTTP
        private RESTService restService;

        // TCP
        private readonly Dictionary<ConnectionType, TCPService> tcpServices = new Dictionary<ConnectionType, TCPService>(2);
        /// <summary>
        /// Reused snapshot of the TCP services that Update iterates.
        /// </summary>
        private List<TCPService> tcpServicesList;
        /// <summary>
        /// Given to every TCPService this class creates, which reports connection and message
        /// events through it.
        /// </summary>
        private readonly Action<ConnectionType, NetworkEvent, object> networkEventHandler;

        internal MessageCenter(Dictionary<ConnectionType, Connection> connectionTypes, Action<ConnectionType, NetworkEvent, object> tcpNetworkEventHandler)
        {
            this.connections = connectionTypes;
            this.networkEventHandler = tcpNetworkEventHandler;
            this.restService = new RESTService();
            this.tcpServicesList = new List<TCPService>(4);
        }

        internal void Connect(ConnectionType type)
        {
            Debug.Assert(this.connections.ContainsKey(type), "Call AddConnection first!");

            TCPService service;
            // The first Connect for a type builds its service; later calls reuse it.
            if (!this.tcpServices.TryGetValue(type, out service))
            {
                service = new TCPService(this.connections[type], this.networkEventHandler);
                this.tcpServices.Add(type, service);
            }
            service.Connect();
        }

        internal void Disconnect(ConnectionType type)
        {
            TCPService service;
            // Types never connected have no service, so there is nothing to disconnect.
            if (this.tcpServices.TryGetValue(type, out service))
            {
                service.Disconnect();
            }
        }

        internal bool IsConnected(ConnectionType type)
        {
            TCPService service;
            if (this.tcpServices.TryGetValue(type, out service))
            {
                return service.IsConnected();
            }
            else
            {
                return false;
            }
        }

        internal void Enqueue(Request request)
        {
            switch (request.Type)
            {
                case MessageType.RESTRequest:
                    this.restService.SendRequestQueued((RESTRequest)request);
                    break;
                case MessageType.GameRequest:
                    GameRequest gameRequest = (GameRequest)request;
                    if (gameRequest.Channel == Channel.HTTP)
                    {
                        // HTTP-channel game requests go through the REST queue after conversion.
                        this.restService.SendRequestQueued(this.ConvertToREST(request));
                    }
                    else
                    {
                        Debug.AssertFormat(this.tcpServices.ContainsKey(gameRequest.ConnectionType), "Connection does not exist, connect first: {0}", gameRequest.ConnectionType);
                        tcpServices[gameRequest.ConnectionType].Enqueue(gameRequest);
                    }
                    break;
                case MessageType.ChatRequest:
                    ChatRequest chatRequest = (ChatRequest)request;
                    Debug.AssertFormat(this.tcpServices.ContainsKey(chatRequest.ConnectionType), "Connection does not exist, connect first: {0}", chatRequest.ConnectionType);
                    tcpServices[chatRequest.ConnectionType].Enqueue(chatRequest);
                    break;
                // Any other message type is dropped without being sent.
                default:
                    break;
            }
        }

        // Currently only RESTful requests support this
        internal void SendImmediately(Request request)
        {
            Debug.AssertFormat(request.Type == MessageType.RESTRequest ||
                               request.Type == MessageType.GameRequest && request.Channel == Channel.HTTP,
                "SendImmediately supports only RESTful APIs, not TCP!");

            // Bypasses the REST queue; a TCP request reaching this line goes to ConvertToREST
            // anyway.
            this.restService.SendRequestImmediately(this.ConvertToREST(request));
        }

        private RESTRequest ConvertToREST(Request request)
        {
            switch (request.Type)
            {
                case MessageType.RESTRequest:
                    return request as RESTRequest;
                case MessageType.GameRequest:
                    GameRequest gameRequest = request as GameRequest;
                    Connection connection = this.connections[gameRequest.ConnectionType];
                    // Builds a new REST request from the game request and the settings of its
                    // connection.
                    return new RESTRequest(connection, gameRequest);
                default:
                    // No other message types are valid!
                    Debug.Assert(false, "ConvertToREST: Unknown request type!");
                    return null;
            }
        }

        internal void Update()
        {
            this.restService.Update();

            // Services are copied first so that a service created during another's Update, for
            // example by Connect called from an event handler, does not change the dictionary
            // while it is being enumerated, which would throw InvalidOperationException.
            this.tcpServicesList.Clear();
            foreach (TCPService service in this.tcpServices.Values)
            {
                this.tcpServicesList.Add(service);
            }
            for (int i = 0; i < this.tcpServicesList.Count; i++)
            {
                this.tcpServicesList[i].Update();
            }
        }

        internal void SetServerEventDataType(ConnectionType connection, string eventAction, Type type)
        {
            // Needs an existing TCP service for this connection, which only Connect creates.
            this.tcpServices[connection].SetServerEventDataType(eventAction, type);
        }

        internal void SetConnectionUUID(ConnectionType type, string uuid)
        {
            Debug.Assert(this.connections.ContainsKey(type), "Call AddConnection first!");
            // The assertion checks AddConnection, but the indexer also needs Connect to have run
            // for this type.
            this.tcpServices[type].SetConnectionUUID(uuid);
        }
    }
}
