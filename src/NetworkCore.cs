using System;
using System.Collections.Generic;
using RSG;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;

/// <summary>
/// Wraps the SmartFox client: its requests become promises and its events plain C# events. Both are
/// settled and raised from Update, on the main thread. Only one request of each kind waits at a time.
/// </summary>
public class NetworkCore
{
    /// <summary>The sign-up extension command of the registration zone; its reply carries success or errorMessage.</summary>
    public const string SignUpCommand = "$SignUp.Submit";

    private readonly string _host;
    private readonly int _port;
    private readonly string _extensionId;
    private readonly string _extensionClass;
    private readonly string _roomGroupId;
    private readonly int _roomMemberCount;
    private readonly List<string> _dontLogCommands;

    private string _zoneName;
    private Promise _connectPromise;
    private Promise _loginPromise;
    private Promise _signUpPromise;
    private Promise _leavePromise;
    private Promise<Room> _roomPromise;

    public event Action<User, Room> UserJoinRoom = (a, b) => { };
    public event Action<User, Room> UserExitRoom = (a, b) => { };
    public event Action<Room> RoomAdded = (a) => { };
    public event Action<Room> RoomRemoved = (a) => { };
    /// <summary>Raised when the server goes away; a requested Disconnect raises nothing.</summary>
    public event Action<string> ConnectionLost = (a) => { };
    public event Action<List<Buddy>> BuddyListUpdated = (a) => { };
    public event Action<string, Buddy> BuddyMessageReceived = (a, b) => { };
    public event Action<string, ISFSObject> ExtensionResponseReceived = (a, b) => { };

    public NetworkCore(string host, int port, string extensionId, string extensionClass, string roomGroupId, int roomMemberCount, List<string> dontLogCommands)
    {
        _host = host;
        _port = port;
        _extensionId = extensionId;
        _extensionClass = extensionClass;
        _roomGroupId = roomGroupId;
        _roomMemberCount = roomMemberCount;
        _dontLogCommands = dontLogCommands;

        SFS = new SmartFox();
        SFS.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        SFS.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        SFS.AddEventListener(SFSEvent.LOGIN, OnLogin);
        SFS.AddEventListener(SFSEvent.LOGIN_ERROR, evt => Settle(ref _loginPromise, ErrorOf(evt)));
        SFS.AddEventListener(SFSEvent.ROOM_ADD, OnRoomAdd);
        SFS.AddEventListener(SFSEvent.ROOM_REMOVE, OnRoomRemove);
        SFS.AddEventListener(SFSEvent.ROOM_JOIN, evt => SettleRoom(null, (Room)evt.Params["room"]));
        SFS.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, evt => SettleRoom(ErrorOf(evt), null));
        SFS.AddEventListener(SFSEvent.ROOM_CREATION_ERROR, evt => SettleRoom(ErrorOf(evt), null));
        SFS.AddEventListener(SFSEvent.USER_ENTER_ROOM, evt => UserJoinRoom((User)evt.Params["user"], (Room)evt.Params["room"]));
        SFS.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        SFS.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        SFS.AddEventListener(SFSEvent.BUDDY_LIST_INIT, evt => BuddyListUpdated(SFS.BuddyManager.BuddyList));
        SFS.AddEventListener(SFSEvent.BUDDY_MESSAGE, evt => BuddyMessageReceived((string)evt.Params["message"], (Buddy)evt.Params["buddy"]));
        SFS.AddEventListener(SFSEvent.PING_PONG, evt => PingInSeconds = (int)evt.Params["lagValue"] / 1000f);
    }

    public SmartFox SFS { get; private set; }

    /// <summary>The own user; its variable "data" holds {id, login, password, publicInfo} in the game zone.</summary>
    public User User { get { return SFS.MySelf; } }

    /// <summary>The rooms of the room group; one list, kept current, that callers may sort in place.</summary>
    public List<Room> Rooms { get; } = new List<Room>();

    public float PingInSeconds { get; private set; }

    public void Update()
    {
        SFS.ProcessEvents();
    }

    /// <summary>Connects for a later Login to the zone; a failure carries Data["connectionError"].</summary>
    public IPromise Connect(string zoneName)
    {
        _zoneName = zoneName;
        _connectPromise = new Promise();
        IPromise promise = _connectPromise;
        SFS.Connect(_host, _port);
        return promise;
    }

    /// <summary>Logs in to the zone given to Connect; a refusal rejects with the server's message.</summary>
    public IPromise Login(string login, string password)
    {
        _loginPromise = new Promise();
        IPromise promise = _loginPromise;
        SFS.Send(new LoginRequest(login, password, _zoneName));
        return promise;
    }

    /// <summary>Creates an account; sent from the registration zone's placeholder session.</summary>
    public IPromise SignUp(string login, string password)
    {
        var data = new SFSObject();
        data.PutUtfString("userName", login);
        data.PutUtfString("password", password);
        _signUpPromise = new Promise();
        IPromise promise = _signUpPromise;
        SendExtensionRequest(SignUpCommand, data, null);
        return promise;
    }

    /// <summary>Closes the connection at once; whatever still waits is rejected as a connection error.</summary>
    public IPromise Disconnect()
    {
        SFS.Disconnect();
        Rooms.Clear();
        RejectPending("Disconnected");
        return Promise.Resolved();
    }

    /// <summary>Creates a room of the room group with the extension attached; resolves with the room once joined (autoJoin).</summary>
    public IPromise<Room> CreateRoom(string roomName, bool autoJoin)
    {
        var settings = new RoomSettings(roomName)
        {
            GroupId = _roomGroupId,
            MaxUsers = _roomMemberCount,
            Extension = new RoomExtension(_extensionId, _extensionClass)
        };
        return RoomRequest(new CreateRoomRequest(settings, autoJoin));
    }

    public IPromise<Room> JoinRoom(string roomName)
    {
        return RoomRequest(new JoinRoomRequest(roomName));
    }

    public IPromise LeaveRoom(string roomName)
    {
        Room room = SFS.RoomList.Find(r => r.Name == roomName);
        if (room == null)
        {
            return Promise.Rejected(new Exception("No room " + roomName));
        }
        _leavePromise = new Promise();
        IPromise promise = _leavePromise;
        SFS.Send(new LeaveRoomRequest(room));
        return promise;
    }

    /// <summary>Sends to the room's extension, or to the zone's when room is null.</summary>
    public void SendExtensionRequest(string cmd, ISFSObject data, Room room)
    {
        Log("Sent", cmd);
        SFS.Send(new ExtensionRequest(cmd, data, room));
    }

    public void SendBuddyMessage(string message, List<Buddy> buddies)
    {
        foreach (Buddy buddy in buddies)
        {
            SFS.Send(new BuddyMessageRequest(message, buddy));
        }
    }

    public void Dispose()
    {
        SFS.RemoveAllEventListeners();
        SFS.Disconnect();
    }

    private void OnConnection(BaseEvent evt)
    {
        bool success = (bool)evt.Params["success"];
        Settle(ref _connectPromise, success ? null : ConnectionError("Cannot connect to " + _host + ":" + _port + ": " + evt.Params["errorMessage"]));
    }

    private void OnConnectionLost(BaseEvent evt)
    {
        var reason = (string)evt.Params["reason"];
        Rooms.Clear();
        RejectPending("Connection lost: " + reason);
        ConnectionLost(reason);
    }

    /// <summary>Takes the room group's rooms and asks for the buddy list before resolving.</summary>
    private void OnLogin(BaseEvent evt)
    {
        Rooms.Clear();
        Rooms.AddRange(SFS.RoomList.FindAll(room => room.GroupId == _roomGroupId));
        SFS.Send(new InitBuddyListRequest());
        SFS.EnableLagMonitor(true);
        Settle(ref _loginPromise, null);
    }

    private void OnRoomAdd(BaseEvent evt)
    {
        var room = (Room)evt.Params["room"];
        if (room.GroupId == _roomGroupId)
        {
            Rooms.Add(room);
            RoomAdded(room);
        }
    }

    private void OnRoomRemove(BaseEvent evt)
    {
        var room = (Room)evt.Params["room"];
        if (Rooms.Remove(room))
        {
            RoomRemoved(room);
        }
    }

    /// <summary>The own exit completes LeaveRoom; other users' exits are raised.</summary>
    private void OnUserExitRoom(BaseEvent evt)
    {
        var user = (User)evt.Params["user"];
        if (user.IsItMe)
        {
            Settle(ref _leavePromise, null);
        }
        else
        {
            UserExitRoom(user, (Room)evt.Params["room"]);
        }
    }

    private void OnExtensionResponse(BaseEvent evt)
    {
        var cmd = (string)evt.Params["cmd"];
        var data = (ISFSObject)evt.Params["params"];
        Log("Received", cmd);
        if (cmd == SignUpCommand)
        {
            Settle(ref _signUpPromise, data.GetBool("success") ? null : new Exception(data.GetUtfString("errorMessage")));
        }
        else
        {
            ExtensionResponseReceived(cmd, data);
        }
    }

    private IPromise<Room> RoomRequest(BaseRequest request)
    {
        _roomPromise = new Promise<Room>();
        IPromise<Room> promise = _roomPromise;
        SFS.Send(request);
        return promise;
    }

    private void Log(string direction, string cmd)
    {
        if (_dontLogCommands == null || !_dontLogCommands.Contains(cmd))
        {
            Debug.Log("NetworkCore: " + direction + " " + cmd);
        }
    }

    private static Exception ErrorOf(BaseEvent evt)
    {
        return new Exception((string)evt.Params["errorMessage"]);
    }

    /// <summary>Clears the field first, so a handler may start the next request of the same kind.</summary>
    private static void Settle(ref Promise pending, Exception error)
    {
        Promise promise = pending;
        pending = null;
        if (promise == null)
        {
            return;
        }
        if (error == null)
        {
            promise.Resolve();
        }
        else
        {
            promise.Reject(error);
        }
    }

    private void SettleRoom(Exception error, Room room)
    {
        Promise<Room> promise = _roomPromise;
        _roomPromise = null;
        if (promise == null)
        {
            return;
        }
        if (error == null)
        {
            promise.Resolve(room);
        }
        else
        {
            promise.Reject(error);
        }
    }

    /// <summary>An exception marked with Data["connectionError"], which the callers check for.</summary>
    private static Exception ConnectionError(string message)
    {
        var error = new Exception(message);
        error.Data["connectionError"] = true;
        return error;
    }

    private void RejectPending(string reason)
    {
        Settle(ref _connectPromise, ConnectionError(reason));
        Settle(ref _loginPromise, ConnectionError(reason));
        Settle(ref _signUpPromise, ConnectionError(reason));
        Settle(ref _leavePromise, ConnectionError(reason));
        SettleRoom(ConnectionError(reason), null);
    }
}
