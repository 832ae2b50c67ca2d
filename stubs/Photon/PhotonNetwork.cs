// Stand-in for Photon PUN 1.x PhotonNetwork: headless. Offline mode works as PUN's: a local room with this one
// player, RaiseEvent reaches this client's OnEventCall when the options send it to All (or the MasterClient,
// which this client is), and the callbacks fire at once. Online mode connects to the address of the server
// settings (UseMyServer; the Photon Cloud is not reachable headless) and talks to the relay of the server
// stand-in; callbacks for what it answers fire on the main thread, and a failed connection goes through
// OnFailedToConnectToPhoton, a lost one through OnConnectionFail.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    private enum State
    {
        Disconnected,
        Connecting,
        ConnectedToMaster,
        Joining,
        Joined,
        Leaving
    }

    public static readonly ServerSettings PhotonServerSettings = new ServerSettings();
    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
    public static EventCallback OnEventCall;

    private static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
    private static readonly Stopwatch roundTrip = new Stopwatch();
    private static State state;
    private static bool offline;
    private static RelayConnection relay;
    private static PhotonHandler handler;

    public static AuthenticationValues AuthValues { get; set; }

    /// <summary>
    /// This stub only stores BackgroundTimeout and nothing here reads it, whereas PUN uses it to
    /// decide how long the connection is kept alive while the application is in the background.
    /// </summary>
    public static float BackgroundTimeout { get; set; } = 60f;

    public static Room room { get; private set; }

    public static PhotonPlayer player { get; } = new PhotonPlayer(-1);

    public static PhotonPlayer[] playerList
    {
        get { return room != null ? room.players.Values.OrderBy(p => p.ID).ToArray() : new PhotonPlayer[0]; }
    }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
            {
                return;
            }
            if (value && state != State.Disconnected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            offline = value;
            room = null;
            player.ID = -1;
            networkingPeer.RoundTripTime = 0;
            if (offline)
            {
                state = State.ConnectedToMaster;
                Notify(b => b.OnConnectedToMaster());
            }
            else
            {
                state = State.Disconnected;
            }
        }
    }

    public static bool connected
    {
        get { return offline || (state != State.Disconnected && state != State.Connecting); }
    }

    public static bool connectedAndReady
    {
        get { return offline || state == State.ConnectedToMaster || state == State.Joined; }
    }

    public static bool isMasterClient
    {
        get { return offline || (room != null && room.MasterClientId == player.ID); }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (offline)
        {
            offlineMode = false;
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
        }
        if (state != State.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while disconnected. Current state: " + state);
            return false;
        }
        EnsureHandler();

        var settings = PhotonServerSettings;
        switch (settings.HostType)
        {
            case ServerSettings.HostingOption.SelfHosted:
                break;
            case ServerSettings.HostingOption.PhotonCloud:
                Debug.LogWarning("The Photon Cloud (" + settings.PreferredRegion + ") is not reachable headless; use a self-hosted address.");
                inbox.Enqueue(() => Notify(b => b.OnFailedToConnectToPhoton(DisconnectCause.ExceptionOnConnect)));
                return true;
            default:
                Debug.LogError("Can't connect: PhotonServerSettings has no server set (UseMyServer or UseCloud).");
                return false;
        }

        state = State.Connecting;
        networkingPeer.CloudRegion = CloudRegionCode.none;
        var connection = new RelayConnection(inbox);
        relay = connection;
        connection.Open(settings.ServerAddress, settings.ServerPort,
            () =>
            {
                if (relay != connection)
                {
                    return;
                }
                roundTrip.Restart();
                connection.Send(new JsonObject
                {
                    ["op"] = "connect",
                    ["appId"] = settings.AppID,
                    ["appVersion"] = gameVersion,
                    ["userId"] = AuthValues?.UserId
                });
            },
            error =>
            {
                if (relay != connection)
                {
                    return;
                }
                Debug.LogWarning("Photon connection to " + settings.ServerAddress + ":" + settings.ServerPort + " failed: " + error);
                relay = null;
                state = State.Disconnected;
                Notify(b => b.OnFailedToConnectToPhoton(DisconnectCause.ExceptionOnConnect));
            },
            message =>
            {
                if (relay == connection)
                {
                    Receive(message);
                }
            },
            () =>
            {
                if (relay != connection)
                {
                    return;
                }
                connection.Close();
                relay = null;
                var wasConnecting = state == State.Connecting;
                Reset();
                if (wasConnecting)
                {
                    Notify(b => b.OnFailedToConnectToPhoton(DisconnectCause.ExceptionOnConnect));
                }
                else
                {
                    Notify(b => b.OnConnectionFail(DisconnectCause.DisconnectByServer));
                    Notify(b => b.OnDisconnectedFromPhoton());
                }
            });
        return true;
    }

    public static void Disconnect()
    {
        if (offline)
        {
            offline = false;
            Reset();
            Notify(b => b.OnDisconnectedFromPhoton());
            return;
        }
        if (relay == null)
        {
            return;
        }
        relay.Close();
        relay = null;
        Reset();
        inbox.Enqueue(() => Notify(b => b.OnDisconnectedFromPhoton()));
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (offline)
        {
            if (room != null)
            {
                Debug.LogError("JoinOrCreateRoom failed. In offline mode you still have to leave a room to enter another.");
                return false;
            }
            room = new Room();
            player.ID = 1;
            room.players[player.ID] = player;
            room.MasterClientId = player.ID;
            state = State.Joined;
            // Only OnJoinedRoom is sent here and by the online "joined" answer, and the room name
            // and options are dropped. PUN also sends OnCreatedRoom, before OnJoinedRoom, when the
            // join created the room, which an offline JoinOrCreateRoom always does.
            Notify(b => b.OnJoinedRoom());
            return true;
        }
        if (state != State.ConnectedToMaster)
        {
            Debug.LogError("JoinOrCreateRoom failed. Client is not on Master Server or not yet ready to call operations. State: " + state);
            return false;
        }
        var options = roomOptions ?? new RoomOptions();
        state = State.Joining;
        relay.Send(new JsonObject
        {
            ["op"] = "joinOrCreate",
            ["room"] = roomName,
            ["maxPlayers"] = options.MaxPlayers,
            ["isVisible"] = options.IsVisible,
            ["playerTtl"] = options.PlayerTtl,
            ["emptyRoomTtl"] = options.EmptyRoomTtl
        });
        return true;
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (room == null || state != State.Joined)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() called while not in a room. State: " + state);
            return false;
        }
        if (offline)
        {
            room = null;
            player.ID = -1;
            state = State.ConnectedToMaster;
            Notify(b => b.OnLeftRoom());
            return true;
        }
        state = State.Leaving;
        relay.Send(new JsonObject { ["op"] = "leave", ["becomeInactive"] = becomeInactive });
        return true;
    }

    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (room == null || state != State.Joined || eventCode >= 200)
        {
            Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if you are in a Room and the eventCode is below 200: " + eventCode);
            return false;
        }
        var receivers = options?.Receivers ?? ReceiverGroup.Others;
        if (offline)
        {
            if (receivers != ReceiverGroup.Others)
            {
                OnEventCall?.Invoke(eventCode, eventContent, player.ID);
            }
            return true;
        }
        relay.Send(new JsonObject
        {
            ["op"] = "event",
            ["code"] = eventCode,
            ["content"] = EventContent.Write(eventContent),
            ["receivers"] = receivers.ToString(),
            ["caching"] = (options?.CachingOption ?? EventCaching.DoNotCache).ToString(),
            ["reliable"] = sendReliable
        });
        return true;
    }

    /// <summary>
    /// This stub only loads the scene. PUN's LoadLevel also pauses the incoming message queue while
    /// the level loads and, when automaticallySyncScene is set, makes the other clients in the room
    /// load the same level.
    /// </summary>
    public static void LoadLevel(string levelName)
    {
        SceneManager.LoadScene(levelName);
    }

    internal static void DispatchIncoming()
    {
        while (inbox.TryDequeue(out var action))
        {
            action();
        }
    }

    private static void Receive(JsonElement message)
    {
        switch (message.GetProperty("op").GetString())
        {
            case "connected":
                if (state == State.Connecting)
                {
                    // The round trip time is measured once, from sending connect to this answer,
                    // and then stays fixed. PUN keeps updating it while connected, and PUN also
                    // sends OnConnectedToPhoton before OnConnectedToMaster, which this stub never
                    // sends.
                    networkingPeer.RoundTripTime = (int)roundTrip.ElapsedMilliseconds;
                    state = State.ConnectedToMaster;
                    Notify(b => b.OnConnectedToMaster());
                }
                break;

            case "joined":
                room = new Room();
                player.ID = message.GetProperty("actor").GetInt32();
                foreach (var id in message.GetProperty("players").EnumerateArray().Select(p => p.GetInt32()))
                {
                    room.players[id] = id == player.ID ? player : new PhotonPlayer(id);
                }
                room.players[player.ID] = player;
                room.MasterClientId = message.GetProperty("master").GetInt32();
                state = State.Joined;
                Notify(b => b.OnJoinedRoom());
                break;

            case "joinFailed":
                state = State.ConnectedToMaster;
                var codeAndMsg = new object[] { (short)message.GetProperty("code").GetInt32(), message.GetProperty("message").GetString() };
                Notify(b => b.OnPhotonJoinRoomFailed(codeAndMsg));
                break;

            case "playerJoined":
                if (room != null)
                {
                    var newPlayer = new PhotonPlayer(message.GetProperty("actor").GetInt32());
                    room.players[newPlayer.ID] = newPlayer;
                    Notify(b => b.OnPhotonPlayerConnected(newPlayer));
                }
                break;

            case "playerLeft":
                if (room != null && room.players.TryGetValue(message.GetProperty("actor").GetInt32(), out var otherPlayer))
                {
                    room.players.Remove(otherPlayer.ID);
                    room.MasterClientId = message.GetProperty("master").GetInt32();
                    Notify(b => b.OnPhotonPlayerDisconnected(otherPlayer));
                }
                break;

            case "event":
                if (room != null)
                {
                    OnEventCall?.Invoke((byte)message.GetProperty("code").GetInt32(), EventContent.Read(message.GetProperty("content")), message.GetProperty("sender").GetInt32());
                }
                break;

            case "left":
                room = null;
                player.ID = -1;
                state = State.ConnectedToMaster;
                Notify(b => b.OnLeftRoom());
                Notify(b => b.OnConnectedToMaster());
                break;
        }
    }

    private static void Reset()
    {
        room = null;
        player.ID = -1;
        state = State.Disconnected;
        networkingPeer.RoundTripTime = 0;
    }

    private static void EnsureHandler()
    {
        if (handler == null)
        {
            var holder = new GameObject("PhotonMono");
            Object.DontDestroyOnLoad(holder);
            handler = holder.AddComponent<PhotonHandler>();
        }
    }

    /// <summary>
    /// Only PunBehaviour components get callbacks here. PUN looks up the method by name on every
    /// MonoBehaviour in the scene, so a plain MonoBehaviour with, say, an OnJoinedRoom method is
    /// called by PUN but not by this stub.
    /// </summary>
    private static void Notify(Action<PunBehaviour> callback)
    {
        foreach (var behaviour in Object.FindObjectsOfType<PunBehaviour>())
        {
            if (behaviour != null)
            {
                callback(behaviour);
            }
        }
    }
}
