/*
 * A Unity singleton component that owns every backend connection and is the front door for sending
 * requests and hearing about network events. Awake builds the shared state: a connection table
 * handed by reference to a MessageCenter, a TimeManager, and per-connection listener lists.
 * AddConnection must run for a type before RegisterServerEventListener or GetConnection, since
 * both index dictionaries that only AddConnection fills. Each frame Update pumps the
 * MessageCenter, which reports back through OnEvent; that handler feeds server time from
 * successful GameServer responses, fans server events out to filtered listeners, and turns fatal
 * errors into the public C# events after disconnecting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using TaltaTix.Backend.TCP;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Backend
{
    public class BackendService : MonoSingleton<BackendService>
    {
        /// <summary>
        /// Each event is raised only from OnEvent or HandleFatalError, with the connection type the
        /// network event came from, and only when at least one handler is attached.
        /// </summary>
        public event Action<ConnectionType> Connected;
        public event Action<ConnectionType> Disconnected;
        public event Action<ConnectionType, float> MessageDelayed;
        public event Action<ConnectionType, ForceUpdateResponse> ForceUpdateOccurred;
        public event Action<ConnectionType, string> MaintenanceOccurred;
        public event Action<ConnectionType> ConnectionFailed;

        /// <summary>
        /// These read from the TimeManager, which OnEvent feeds with the ServerTime of each
        /// successful GameServer response.
        /// </summary>
        public long ServerTime { get { return timeManager.ServerTime; } }
        public DateTime ServerDateTime { get { return timeManager.ServerDateTime; } }
        public DateTime ServerDateTimeLocal { get { return timeManager.ServerDateTimeLocal; } }
        /// <summary>
        /// Set from Application.version in Awake; GameRequest.Serialize sends it as the
        /// client_version parameter.
        /// </summary>
        public string ClientVersion { get; private set; }

        private TimeManager timeManager;
        private MessageCenter messageCenter;
        private Dictionary<ConnectionType, Connection> connections;
        /// <summary>
        /// Per connection type, each listener is paired with an optional set of action names; a
        /// null set means the listener gets every server event on that connection.
        /// </summary>
        private Dictionary<ConnectionType, List<Tuple<IServerEventListener, HashSet<string>>>> serverReceivers;
        /// <summary>
        /// Reused scratch list that OnEvent fills before calling listeners, so that no new list is
        /// allocated for each event.
        /// </summary>
        private List<IServerEventListener> receiversList;

        public BackendService()
        {
        }

        public override void Awake()
        {
            base.Awake();
            this.ClientVersion = Application.version;
            this.connections = new Dictionary<ConnectionType, Connection>();
            this.serverReceivers = new Dictionary<ConnectionType, List<Tuple<IServerEventListener, HashSet<string>>>>();
            this.receiversList = new List<IServerEventListener>(8);
            // The connections dictionary is passed by reference, so connections added later
            // through AddConnection are visible to the MessageCenter too.
            this.messageCenter = new MessageCenter(this.connections, new Action<ConnectionType, NetworkEvent, object>(this.OnEvent));
            this.timeManager = new TimeManager();
        }

        public void AddConnection(Connection connection)
        {
            // A duplicate type also makes Dictionary.Add throw ArgumentException, even in builds
            // where the assertion does not run.
            Debug.Assert(!this.connections.ContainsKey(connection.Type), "Connection already present!");

            this.connections.Add(connection.Type, connection);
            // The empty listener list created here is what RegisterServerEventListener and OnEvent
            // index by connection type.
            this.serverReceivers.Add(connection.Type, new List<Tuple<IServerEventListener, HashSet<string>>>());
        }

        public Connection GetConnection(ConnectionType type)
        {
            // An unknown type makes the indexer throw KeyNotFoundException.
            Debug.Assert(this.connections.ContainsKey(type), "Add connection first!");
            return this.connections[type];
        }

        public void Connect(ConnectionType type)
        {
            // The MessageCenter creates the TCP service for this type on the first call and reuses
            // it afterwards.
            this.messageCenter.Connect(type);
        }

        public void Disconnect(ConnectionType type)
        {
            this.messageCenter.Disconnect(type);
        }

        public bool IsConnected(ConnectionType type)
        {
            return this.messageCenter.IsConnected(type);
        }

        public void SendRequest(Request request)
        {
            // Queued requests are only sent when Update pumps the MessageCenter.
            this.messageCenter.Enqueue(request);
        }

        public void SendRequestImmediately(Request request)
        {
            // Only REST requests, or game requests on the HTTP channel, may be sent this way; the
            // MessageCenter asserts this.
            this.messageCenter.SendImmediately(request);
        }

        private void Update()
        {
            // Unity calls Update only while this component is enabled and active, so queued
            // requests and TCP traffic only move forward while it is.
            this.messageCenter.Update();
        }

        public void RegisterServerEventListener(ConnectionType connectionType, IServerEventListener listener, params string[] actionNames)
        {
            // A listener may be registered once per connection type; calling this before
            // AddConnection for that type throws KeyNotFoundException.
            Debug.Assert(this.serverReceivers[connectionType].FindIndex((Tuple<IServerEventListener, HashSet<string>> tuple) => tuple.Item1 == listener) == -1, "EventListener is already registered!");

            HashSet<string> eventNames = null;
            // With no action names, eventNames stays null and the listener matches every action;
            // repeated names collapse inside the HashSet.
            if (actionNames.Length > 0)
            {
                eventNames = new HashSet<string>();
                foreach (string name in actionNames)
                {
                    eventNames.Add(name);
                }
            }

            this.serverReceivers[connectionType].Add(new Tuple<IServerEventListener, HashSet<string>>(listener, eventNames));
        }

        public void UnregisterServerEventListener(ConnectionType connectionType, IServerEventListener listener)
        {
            // Removes every entry for this listener; if it was never registered, nothing changes.
            this.serverReceivers[connectionType].RemoveAll((Tuple<IServerEventListener, HashSet<string>> tuple) => tuple.Item1 == listener);
        }

        public void SetServerEventDataType(ConnectionType connection, string eventAction, Type type)
        {
            this.messageCenter.SetServerEventDataType(connection, eventAction, type);
        }

        public void SetConnectionUUID(ConnectionType type, string uuid)
        {
            this.messageCenter.SetConnectionUUID(type, uuid);
        }

        // Disconnect from server when app quits
        private void OnApplicationQuit()
        {
            // Walks every enum value; MessageCenter.Disconnect skips types that never got a TCP
            // service.
            foreach (ConnectionType type in Enum.GetValues(typeof(ConnectionType)))
            {
                this.messageCenter.Disconnect(type);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Same sweep as on quit, so connections are also closed when the singleton is
            // destroyed without the app quitting.
            foreach (ConnectionType type in Enum.GetValues(typeof(ConnectionType)))
            {
                this.messageCenter.Disconnect(type);
            }
        }

        // Handle events that occur
        private void OnEvent(ConnectionType connectionType, NetworkEvent networkEvent, object data)
        {
            switch (networkEvent)
            {
                case NetworkEvent.OnMessageReceived:
                    // Synchronize server time
                    if (connectionType == ConnectionType.GameServer)
                    {
                        Response response = data as Response;
                        Debug.Assert(response != null, "Invalid response object");
                        if (response.IsSuccess)
                        {
                            // A successful response with a ServerTime of 0 is flagged here, but
                            // its value is still passed on to the TimeManager.
                            Debug.AssertFormat(response.ServerTime != 0, "Missing server_time: {0}", response.ActionName);
                            this.timeManager.UpdateServerTime(response.ServerTime);
                        }
                    }
                    break;

                // Send server event
                case NetworkEvent.OnServerEvent:
                    ServerEvent serverEvent = data as ServerEvent;
                    Debug.AssertFormat(serverEvent != null, "Not a valid server event!");

                    // Matching listeners are collected before any is called, so a listener may
                    // register or unregister during OnServerEvent without changing the list being
                    // enumerated, which would throw InvalidOperationException.
                    this.receiversList.Clear();
                    foreach (Tuple<IServerEventListener, HashSet<string>> tuple in this.serverReceivers[connectionType])
                    {
                        if (tuple.Item2 == null || tuple.Item2.Contains(serverEvent.ActionName))
                        {
                            this.receiversList.Add(tuple.Item1);
                        }
                    }

                    for (int i = 0; i < this.receiversList.Count; i++)
                    {
                        this.receiversList[i].OnServerEvent(serverEvent);
                    }
                    break;

                // Connected to server delegate
                case NetworkEvent.OnConnected:
                    if (this.Connected != null)
                    {
                        this.Connected(connectionType);
                    }
                    break;

                // Delayed message delegate
                case NetworkEvent.OnMessageDelayed:
                    // The delay arrives as boxed milliseconds and is converted to seconds, for
                    // example 2500 becomes 2.5f.
                    float delayS = (long)data / 1000f;

                    BackendLogger.LogFormat(connectionType, "OnMessageDelayed: {0}[s]", delayS);

                    if (this.MessageDelayed != null)
                    {
                        this.MessageDelayed(connectionType, delayS);
                    }
                    break;

                // Handles errors sent from server and client
                case NetworkEvent.OnFatalError:
                    Response errorResponse = data as Response;
                    Debug.Assert(errorResponse != null, "Invalid response object");

                    this.HandleFatalError(connectionType, errorResponse);
                    break;

                default:
                    break;
            }
        }

        private void HandleFatalError(ConnectionType connectionType, Response errorResponse)
        {
            // The connection is dropped before the status code is examined, so handlers of every
            // event below see it already disconnected.
            this.Disconnect(connectionType);

            // Take care of errors
            switch (errorResponse.StatusCode)
            {
                // In case of a REST request, errors might occur before TCP connects
                // In this case disconnect delegate is invoked instead
                case ErrorCodes.CONNECTION_TIMEOUT:
                    // A connection timeout raises ConnectionFailed, not Disconnected.
                    if (this.ConnectionFailed != null)
                    {
                        this.ConnectionFailed(connectionType);
                    }
                    break;

                case ErrorCodes.FORCE_UPDATE:
                    if (this.ForceUpdateOccurred != null)
                    {
                        // The response is used as is when it already is a ForceUpdateResponse;
                        // otherwise it is wrapped in a new one built from the error response.
                        var forceUpdateResponse = errorResponse as ForceUpdateResponse;
                        forceUpdateResponse = forceUpdateResponse ?? new ForceUpdateResponse(errorResponse);
                        this.ForceUpdateOccurred(connectionType, forceUpdateResponse);
                    }
                    break;

                case ErrorCodes.MAINTENANCE_MODE:
                    if (this.MaintenanceOccurred != null)
                    {
                        // Handlers get the raw response body of the maintenance error.
                        this.MaintenanceOccurred(connectionType, errorResponse.Raw);
                    }
                    break;

                case ErrorCodes.CLIENT_DISCONNECTED:
                case ErrorCodes.DISCONNECTED_FROM_SERVER:
                    if (this.Disconnected != null)
                    {
                        this.Disconnected(connectionType);
                    }
                    break;

                default:
                    // Any other code raises no event and is only logged, with its status code,
                    // exception message and raw body.
                    BackendLogger.LogErrorFormat(connectionType, "FATAL ERROR, Code: {0}\n Exception: {1}\n Response: {2}", errorResponse.StatusCode, errorResponse.ExceptionMessage, errorResponse.Raw);
                    break;
            }
        }
    }
}
