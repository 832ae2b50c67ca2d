/*
 * Live clan chat session built on a ChatHistory whose event list it shares as Messages.
 * Construction replays historical join requests into the Clan, then opens the chat server
 * connection; once connected it binds the player and joins the clan room, and only then does
 * IsConnected report true. Incoming server events are filtered, offered to Clan.OnChatMessage and,
 * if accepted, appended to Messages and pushed to the listeners registered for that event type.
 * Disconnects and connection failures trigger a delayed reconnect unless Destroy has been called.
 */
namespace TaltaTix.Hope.Clans
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Analytics;
    using Backend;
    using PlayerManagement;
    using Requests;
    using UI.Clans;
    using UnityEngine;
    using Utilities;

    public class Chat : IServerEventListener
    {
        /// <summary>
        /// Same list object as the history's Events, so messages added here are also visible
        /// through that ChatHistory.
        /// </summary>
        public readonly List<ChatEvent> Messages;
        /// <summary>
        /// Seconds ReconnectRoutine waits between tearing the connection down and opening it again.
        /// </summary>
        private const float reconnectTimeout = 3.0f;

        /// <summary>
        /// Listeners are grouped by event type; a listener registered for several types sits in
        /// several sets.
        /// </summary>
        private readonly Dictionary<ChatEvent.Type, HashSet<IChatMessageListener>> chatListeners;
        private readonly Clan clan;
        private bool connected;
        /// <summary>
        /// Set by Destroy so that a reconnect already waiting out its delay does not reopen the
        /// connection.
        /// </summary>
        private bool destroyed;

        public Chat(Clan clan, ChatHistory history)
        {
            Messages = history.Events;
            chatListeners = new Dictionary<ChatEvent.Type, HashSet<IChatMessageListener>>();

            this.clan = clan;
            connected = false;
            // Runs before Connect, so the Clan has seen pending join requests from history before
            // any live event is handled.
            ProcessHistory();
            Connect();
        }

        public void PostMessage(string message)
        {
            // Unity's Debug.Assert only logs, so the request is still sent when not connected.
            Debug.Assert(IsConnected(), "Can't send message when not connected!");

            // Nothing is added to Messages here; analytics is logged only after the server reports
            // success.
            var request = new ChatSayRequest(
                CurrentPlayer.Data.User.ClanID, message, clan.GetCurrentPlayerClanMember(),
                response =>
                    {
                        if (response.IsSuccess)
                            HopeAnalytics.Instance.Clan.LogSendMessage(CurrentPlayer.Data.User.ClanID);
                    });
            BackendService.Instance.SendRequest(request);
        }

        public bool IsConnected()
        {
            return connected;
        }

        /// <summary>
        /// Creates each type's set on first use; HashSet.Add ignores a repeated listener even
        /// though the assert only logs.
        /// </summary>
        public void RegisterChatListener(IChatMessageListener listener, params ChatEvent.Type[] messageTypes)
        {
            Debug.Assert(messageTypes != null && messageTypes.Length > 0, "You have to specify at least one message type!");

            foreach (var messageType in messageTypes)
            {
                HashSet<IChatMessageListener> listeners;
                if (!chatListeners.TryGetValue(messageType, out listeners))
                    chatListeners.Add(messageType, (listeners = new HashSet<IChatMessageListener>()));

                Debug.Assert(!listeners.Contains(listener), "Chat listener already registered!");
                listeners.Add(listener);
            }
        }

        /// <summary>
        /// Removes the listener from every type's set; sets left empty stay in the dictionary.
        /// </summary>
        public void UnregisterChatListener(IChatMessageListener listener)
        {
            foreach (var chatMessageListeners in chatListeners.Values)
                chatMessageListeners.Remove(listener);
        }

        /// <summary>
        /// Removes only the first message matching both type and owner, and does nothing when none
        /// matches.
        /// </summary>
        public void RemoveMessage(ChatEvent.Type type, string ownerID)
        {
            var target = Messages.Find(x => x.EventType == type && x.OwnerID == ownerID);
            if (target != null)
                Messages.Remove(target);
        }

        /// <summary>
        /// Sets destroyed before disconnecting so a pending ReconnectRoutine stops after its wait.
        /// </summary>
        public void Destroy()
        {
            destroyed = true;
            Disconnect();
        }

        /// <summary>
        /// Only JoinRequest events are forwarded to the Clan; the return value is ignored here and
        /// nothing is removed from Messages.
        /// </summary>
        private void ProcessHistory()
        {
            for (var i = 0; i < Messages.Count; i++)
            {
                if (Messages[i].EventType == ChatEvent.Type.JoinRequest)
                    clan.OnChatMessage(Messages[i]);
            }
        }

        private void Connect()
        {
            var service = BackendService.Instance;
            // The connection is requested before the handlers are attached; the listener and each
            // action's data type are registered afterwards.
            Debug.Assert(!service.IsConnected(ConnectionType.ChatServer), "Chat server is already connected!");
            service.Connect(ConnectionType.ChatServer);

            service.Connected += OnConnected;
            service.Disconnected += OnDisconnected;
            service.ConnectionFailed += OnConnectionFailed;

            // Registers for every action in EventActionMap and tells the service which ChatEvent
            // subclass to build for each, which the cast in OnServerEvent relies on.
            service.RegisterServerEventListener(ConnectionType.ChatServer, this, ChatEvent.EventActionMap.Keys.ToArray());
            foreach (var pair in ChatEvent.EventActionMap)
                service.SetServerEventDataType(ConnectionType.ChatServer, pair.Key, pair.Value);

            // The player's id serves as the chat server connection UUID.
            service.SetConnectionUUID(ConnectionType.ChatServer, CurrentPlayer.Data.User.PlayerId);
        }

        private void Disconnect()
        {
            var service = BackendService.Instance;
            // Handlers are detached before the service disconnects, so a Disconnected event raised
            // by that call does not start another reconnect.
            service.UnregisterServerEventListener(ConnectionType.ChatServer, this);
            service.Connected -= OnConnected;
            service.Disconnected -= OnDisconnected;
            service.ConnectionFailed -= OnConnectionFailed;
            service.Disconnect(ConnectionType.ChatServer);
        }

        private void Reconnect()
        {
            // Runs on BackendService's coroutine host, since Chat itself is not a MonoBehaviour.
            BackendService.Instance.StartCoroutine(ReconnectRoutine());
        }

        /// <summary>
        /// Disconnects first so the assertion in Connect that the chat server is not connected
        /// holds, then waits reconnectTimeout seconds before reconnecting.
        /// </summary>
        private IEnumerator ReconnectRoutine()
        {
            Disconnect();
            yield return new WaitForSeconds(reconnectTimeout);
            if (!destroyed)
                Connect();
        }

        // Event Handlers

        private void OnConnected(ConnectionType connectionType)
        {
            // Need to bind the user to chat server in order to join a room
            if (connectionType != ConnectionType.ChatServer)
                return;

            // Two-step chain: the join-room request is sent only after a successful bind, and
            // connected mirrors the join result, so a failed bind leaves it unchanged.
            var request = new ChatBindRequest(CurrentPlayer.Data.User.PlayerId,
                bindResponse =>
                {
                    Debug.Assert(bindResponse.IsSuccess, "Can't bind player to chat!");
                    if (!bindResponse.IsSuccess)
                        return;

                    var joinRequest = new ChatJoinRoomRequest(clan.Data.ID,
                        joinResponse =>
                        {
                            Debug.Assert(joinResponse.IsSuccess, "Can't add player to chat room!");
                            connected = joinResponse.IsSuccess;
                        });

                    BackendService.Instance.SendRequest(joinRequest);
                });

            BackendService.Instance.SendRequest(request);
        }

        /// <summary>
        /// Reacts only to the chat server; other connection types on the shared service are
        /// ignored.
        /// </summary>
        private void OnDisconnected(ConnectionType connectionType)
        {
            if (connectionType == ConnectionType.ChatServer)
                Reconnect();
        }

        private void OnConnectionFailed(ConnectionType connectionType)
        {
            if (connectionType == ConnectionType.ChatServer)
                Reconnect();
        }

        /// <summary>
        /// Drops events IsFiltered rejects, then lets Clan.OnChatMessage decide; only accepted
        /// events are stored and sent to listeners of that exact type.
        /// </summary>
        void IServerEventListener.OnServerEvent(ServerEvent serverEvent)
        {
            Debug.Assert(serverEvent.ModelData != null, "Chat server event data is not null!");
            // The cast holds because every registered action maps to a ChatEvent subclass in
            // EventActionMap.
            var chatEvent = (ChatEvent)serverEvent.ModelData;
            Debug.Assert(!string.IsNullOrEmpty(chatEvent.OwnerID), "Message ownerID must be set!");

            // Ignore clan chat messages from myself
            if (ChatHistory.IsFiltered(chatEvent))
                return;

            if (clan.OnChatMessage(chatEvent))
            {
                Messages.Add(chatEvent);

                HashSet<IChatMessageListener> listeners;
                if (chatListeners.TryGetValue(chatEvent.EventType, out listeners))
                {
                    foreach (var listener in listeners)
                        listener.OnChatMessage(chatEvent);
                }
            }
        }
    }
}
