// Stands in for the SmartFox client (SmartFox, its events and requests). It talks over TCP to the stand-in
// server (stubs/Server): every message is one SFSObject {c: kind, ...} framed by Wire. A background thread
// reads; ProcessEvents, called on the main thread each frame, applies the messages to the client's state
// (own user, room list, buddy list) and raises the events there.
// Disconnect closes at once and raises no event; CONNECTION_LOST (reason "unknown") means the server went away.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Sfs2X.Core
{
    public static class SFSEvent
    {
        public const string CONNECTION = "connection";                 // success, errorMessage
        public const string CONNECTION_LOST = "connectionLost";        // reason
        public const string LOGIN = "login";                           // user
        public const string LOGIN_ERROR = "loginError";                // errorMessage
        public const string ROOM_ADD = "roomAdd";                      // room
        public const string ROOM_REMOVE = "roomRemove";                // room
        public const string ROOM_JOIN = "roomJoin";                    // room
        public const string ROOM_JOIN_ERROR = "roomJoinError";         // errorMessage
        public const string ROOM_CREATION_ERROR = "roomCreationError"; // errorMessage
        public const string USER_ENTER_ROOM = "userEnterRoom";         // user, room
        public const string USER_EXIT_ROOM = "userExitRoom";           // user, room (user.IsItMe after an own leave)
        public const string EXTENSION_RESPONSE = "extensionResponse";  // cmd, params, room (null for zone replies)
        public const string BUDDY_LIST_INIT = "buddyListInit";         // buddyList; also raised when the server re-sends it
        public const string BUDDY_MESSAGE = "buddyMessage";            // buddy (the sender), message
        public const string PING_PONG = "pingPong";                    // lagValue (ms, round trip)
    }

    public class BaseEvent
    {
        public BaseEvent(string type, Dictionary<string, object> parameters)
        {
            Type = type;
            Params = parameters;
        }

        public string Type { get; private set; }
        public Dictionary<string, object> Params { get; private set; }
    }

    public delegate void EventListenerDelegate(BaseEvent evt);

    /// <summary>The wire format: a 4-byte little-endian length, then the SFSObject in its binary form.</summary>
    public static class Wire
    {
        public static void Write(Stream stream, ISFSObject message)
        {
            var buffer = new MemoryStream();
            var writer = new BinaryWriter(buffer);
            writer.Write(0);
            ((SFSObject)message).WriteTo(writer);
            writer.Seek(0, SeekOrigin.Begin);
            writer.Write((int)buffer.Length - 4);
            lock (stream) stream.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
        }

        /// <summary>The next message, or null when the other side closed the connection.</summary>
        public static ISFSObject Read(Stream stream)
        {
            var header = new byte[4];
            if (stream.ReadAtLeast(header, 4, false) < 4) return null;
            var body = new byte[BitConverter.ToInt32(header, 0)];
            stream.ReadExactly(body);
            return SFSObject.ReadFrom(new BinaryReader(new MemoryStream(body)));
        }
    }
}

namespace Sfs2X.Requests
{
    public abstract class BaseRequest
    {
        internal readonly ISFSObject Message = new SFSObject();

        protected BaseRequest(string kind) { Message.PutUtfString("c", kind); }
    }

    public class LoginRequest : BaseRequest
    {
        public LoginRequest(string userName, string password, string zoneName) : base("login")
        {
            Message.PutUtfString("user", userName);
            Message.PutUtfString("pass", password);
            Message.PutUtfString("zone", zoneName);
        }
    }

    /// <summary>A command for the zone extension (room null) or the room's extension.</summary>
    public class ExtensionRequest : BaseRequest
    {
        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room) : base("ext")
        {
            Message.PutUtfString("cmd", extCmd);
            Message.PutSFSObject("params", parameters ?? new SFSObject());
            Message.PutInt("room", room == null ? -1 : room.Id);
        }
    }

    public class RoomExtension
    {
        public RoomExtension(string id, string className)
        {
            Id = id;
            ClassName = className;
        }

        public string Id { get; private set; }
        public string ClassName { get; private set; }
    }

    public class RoomSettings
    {
        public RoomSettings(string name) { Name = name; }

        public string Name { get; private set; }
        public string GroupId { get; set; }
        public int MaxUsers { get; set; }
        public RoomExtension Extension { get; set; }
    }

    public class CreateRoomRequest : BaseRequest
    {
        public CreateRoomRequest(RoomSettings settings, bool autoJoin) : base("createRoom")
        {
            Message.PutUtfString("name", settings.Name);
            Message.PutUtfString("group", settings.GroupId);
            Message.PutInt("max", settings.MaxUsers);
            Message.PutUtfString("extension", settings.Extension?.Id);
            Message.PutUtfString("extensionClass", settings.Extension?.ClassName);
            Message.PutBool("autoJoin", autoJoin);
        }
    }

    public class JoinRoomRequest : BaseRequest
    {
        public JoinRoomRequest(string name) : base("joinRoom") { Message.PutUtfString("name", name); }
    }

    public class LeaveRoomRequest : BaseRequest
    {
        public LeaveRoomRequest(Room room) : base("leaveRoom") { Message.PutInt("room", room.Id); }
    }

    public class InitBuddyListRequest : BaseRequest
    {
        public InitBuddyListRequest() : base("initBuddyList") { }
    }

    /// <summary>A text for one buddy; the server delivers it if that buddy is online.</summary>
    public class BuddyMessageRequest : BaseRequest
    {
        public BuddyMessageRequest(string message, Buddy targetBuddy) : base("buddyMessage")
        {
            Message.PutUtfString("to", targetBuddy.Name);
            Message.PutUtfString("message", message);
        }
    }
}

namespace Sfs2X
{
    public class SmartFox
    {
        /// <summary>
        /// Pings go out every 2 seconds here, and EnableLagMonitor takes only the on/off flag; the
        /// real client's EnableLagMonitor also has overloads with an interval and a queue size, and
        /// its default interval is longer.
        /// </summary>
        private const double LagMonitorIntervalSeconds = 2;

        /// <summary>One TCP connection; messages queued by an older one are dropped.</summary>
        private class Connection
        {
            public TcpClient Client = new TcpClient();
            public volatile Stream Stream;
        }

        private readonly Dictionary<string, List<EventListenerDelegate>> _listeners = new Dictionary<string, List<EventListenerDelegate>>();
        private readonly ConcurrentQueue<KeyValuePair<Connection, ISFSObject>> _incoming = new ConcurrentQueue<KeyValuePair<Connection, ISFSObject>>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private Connection _connection;
        private bool _lagMonitor;
        private double _lastPingAt;

        public BuddyManager BuddyManager { get; } = new BuddyManager();
        public User MySelf { get; private set; }
        /// <summary>Every room of the zone, kept current by the server's room messages.</summary>
        public List<Room> RoomList { get; } = new List<Room>();

        public void AddEventListener(string type, EventListenerDelegate listener)
        {
            if (!_listeners.ContainsKey(type)) _listeners[type] = new List<EventListenerDelegate>();
            _listeners[type].Add(listener);
        }

        public void RemoveAllEventListeners() { _listeners.Clear(); }

        /// <summary>Connects in the background; CONNECTION reports the result.</summary>
        public void Connect(string host, int port)
        {
            Disconnect();
            var connection = new Connection();
            _connection = connection;
            new Thread(() => Receive(connection, host, port)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Unlike the real client, which raises CONNECTION_LOST with reason "manual" after
        /// Disconnect, this stub only drops the connection and clears its state.
        /// </summary>
        public void Disconnect()
        {
            if (_connection == null) return;
            _connection.Client.Close();
            _connection = null;
            ClearState();
        }

        /// <summary>Sends a request; dropped when not connected.</summary>
        public void Send(BaseRequest request) { Send(request.Message); }

        /// <summary>Sends a ping every few seconds while connected; PING_PONG reports the round trip.</summary>
        public void EnableLagMonitor(bool enabled) { _lagMonitor = enabled; }

        /// <summary>Applies the received messages and raises their events, on the calling thread.</summary>
        public void ProcessEvents()
        {
            double now = _clock.Elapsed.TotalSeconds;
            // The ping is sent from ProcessEvents, so no lag is measured while the main thread
            // stops calling it.
            if (_lagMonitor && now - _lastPingAt >= LagMonitorIntervalSeconds)
            {
                _lastPingAt = now;
                var ping = new SFSObject();
                ping.PutUtfString("c", "ping");
                ping.PutLong("sentAt", _clock.ElapsedMilliseconds);
                Send(ping);
            }
            while (_incoming.TryDequeue(out var item))
            {
                if (item.Key == _connection) Handle(item.Value);
            }
        }

        private void Send(ISFSObject message)
        {
            try
            {
                Stream stream = _connection?.Stream;
                if (stream != null) Wire.Write(stream, message);
            }
            catch (IOException)
            {
                // The reader thread reports the lost connection.
            }
        }

        private void Receive(Connection connection, string host, int port)
        {
            try
            {
                connection.Client.Connect(host, port);
                connection.Stream = connection.Client.GetStream();
            }
            catch (Exception exception)
            {
                Enqueue(connection, "$connection", m => m.PutUtfString("errorMessage", exception.Message));
                return;
            }
            Enqueue(connection, "$connection", m => m.PutBool("success", true));
            try
            {
                ISFSObject message;
                while ((message = Wire.Read(connection.Stream)) != null) _incoming.Enqueue(new KeyValuePair<Connection, ISFSObject>(connection, message));
            }
            catch (Exception)
            {
                // A closed socket ends the loop like the end of the stream.
            }
            Enqueue(connection, "$lost", m => m.PutUtfString("reason", "unknown"));
        }

        private void Enqueue(Connection connection, string kind, Action<ISFSObject> fill)
        {
            var message = new SFSObject();
            message.PutUtfString("c", kind);
            fill(message);
            _incoming.Enqueue(new KeyValuePair<Connection, ISFSObject>(connection, message));
        }

        private void ClearState()
        {
            MySelf = null;
            RoomList.Clear();
            BuddyManager.BuddyList.Clear();
        }

        private Room FindRoom(int id) { return RoomList.Find(room => room.Id == id); }

        private void Handle(ISFSObject message)
        {
            Room room;
            switch (message.GetUtfString("c"))
            {
                case "$connection":
                    if (!message.GetBool("success")) _connection = null;
                    Dispatch(SFSEvent.CONNECTION, "success", message.GetBool("success"), "errorMessage", message.GetUtfString("errorMessage"));
                    break;
                case "$lost":
                    _connection = null;
                    ClearState();
                    Dispatch(SFSEvent.CONNECTION_LOST, "reason", message.GetUtfString("reason"));
                    break;
                case "login":
                    MySelf = new User(message.GetSFSObject("user"), true);
                    RoomList.Clear();
                    foreach (object data in message.GetSFSArray("rooms")) RoomList.Add(new Room((ISFSObject)data));
                    Dispatch(SFSEvent.LOGIN, "user", MySelf);
                    break;
                case "loginError":
                    Dispatch(SFSEvent.LOGIN_ERROR, "errorMessage", message.GetUtfString("errorMessage"));
                    break;
                case "roomAdd":
                    room = new Room(message.GetSFSObject("room"));
                    RoomList.Add(room);
                    Dispatch(SFSEvent.ROOM_ADD, "room", room);
                    break;
                case "roomRemove":
                    room = FindRoom(message.GetInt("room"));
                    RoomList.Remove(room);
                    Dispatch(SFSEvent.ROOM_REMOVE, "room", room);
                    break;
                case "roomUpdate":
                    FindRoom(message.GetSFSObject("room").GetInt("id"))?.Update(message.GetSFSObject("room"));
                    break;
                case "roomJoin":
                    room = FindRoom(message.GetSFSObject("room").GetInt("id"));
                    room.Update(message.GetSFSObject("room"));
                    room.UserList.Clear();
                    foreach (object data in message.GetSFSArray("users")) room.UserList.Add(ToUser((ISFSObject)data));
                    Dispatch(SFSEvent.ROOM_JOIN, "room", room);
                    break;
                case "roomJoinError":
                case "roomCreationError":
                    Dispatch(message.GetUtfString("c") == "roomJoinError" ? SFSEvent.ROOM_JOIN_ERROR : SFSEvent.ROOM_CREATION_ERROR,
                        "errorMessage", message.GetUtfString("errorMessage"));
                    break;
                case "userEnter":
                    room = FindRoom(message.GetInt("room"));
                    var user = new User(message.GetSFSObject("user"), false);
                    room.UserList.Add(user);
                    Dispatch(SFSEvent.USER_ENTER_ROOM, "user", user, "room", room);
                    break;
                case "userExit":
                    room = FindRoom(message.GetInt("room"));
                    User leaver = message.GetInt("user") == MySelf.Id ? MySelf : room.UserList.Find(u => u.Id == message.GetInt("user"));
                    if (leaver.IsItMe) room.UserList.Clear(); else room.UserList.Remove(leaver);
                    Dispatch(SFSEvent.USER_EXIT_ROOM, "user", leaver, "room", room);
                    break;
                case "userUpdate":
                    ISFSObject changed = message.GetSFSObject("user");
                    if (MySelf.Id == changed.GetInt("id")) MySelf.Update(changed);
                    foreach (Room known in RoomList) known.UserList.Find(u => u.Id == changed.GetInt("id"))?.Update(changed);
                    break;
                case "ext":
                    Dispatch(SFSEvent.EXTENSION_RESPONSE, "cmd", message.GetUtfString("cmd"), "params", message.GetSFSObject("params"),
                        "room", FindRoom(message.GetInt("room")));
                    break;
                case "buddyList":
                    BuddyManager.BuddyList.Clear();
                    foreach (object data in message.GetSFSArray("buddies")) BuddyManager.BuddyList.Add(new Buddy((ISFSObject)data));
                    Dispatch(SFSEvent.BUDDY_LIST_INIT, "buddyList", BuddyManager.BuddyList);
                    break;
                case "buddyMessage":
                    var sender = new Buddy(message.GetSFSObject("sender"));
                    Dispatch(SFSEvent.BUDDY_MESSAGE, "buddy", BuddyManager.BuddyList.Find(b => b.Name == sender.Name) ?? sender,
                        "message", message.GetUtfString("message"));
                    break;
                case "pong":
                    // lagValue here is one round trip; the real client reports an average over its
                    // most recent measurements.
                    Dispatch(SFSEvent.PING_PONG, "lagValue", (int)(_clock.ElapsedMilliseconds - message.GetLong("sentAt")));
                    break;
            }
        }

        /// <summary>The own user object for the own id, so IsItMe holds.</summary>
        private User ToUser(ISFSObject data) { return data.GetInt("id") == MySelf.Id ? MySelf : new User(data, false); }

        private void Dispatch(string type, params object[] keysAndValues)
        {
            var parameters = new Dictionary<string, object>();
            for (int i = 0; i < keysAndValues.Length; i += 2) parameters[(string)keysAndValues[i]] = keysAndValues[i + 1];
            if (!_listeners.TryGetValue(type, out var listeners)) return;
            foreach (EventListenerDelegate listener in listeners.ToArray()) listener(new BaseEvent(type, parameters));
        }
    }
}
