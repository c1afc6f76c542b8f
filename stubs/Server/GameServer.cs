// Stands in for the SmartFoxServer 2X game server (core part): zones, login and sign-up, accounts, the user
// variable `data`, rooms with variables, buddy lists and buddy messages, routing of extension requests to the
// partial hooks that Extension*.cs implement, and the leaderboard service (Leaderboard.cs) on the same port.
//
// Start (tests and Program.cs):
//   var server = new GameServer(port);   // port 0 picks a free loopback port
//   server.Start();                       // listens on 127.0.0.1; server.Port is the port in use
//   ...                                   // clients: SmartFox.Connect("localhost", server.Port)
//   server.Stop();                        // closes every connection (clients see CONNECTION_LOST)
// Every message is handled on its connection's thread under one lock; the hooks run under that lock too.
// Accounts and the leaderboard live in memory only (SaveAccounts does nothing).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace StandInServer
{
    public class Account
    {
        public int Id;
        public string Login;
        public string Password;
        public SFSObject PublicInfo;
        /// <summary>Buddy logins.</summary>
        public List<string> Buddies;
    }

    /// <summary>One connection; logged in once Zone is set (Account stays null in the registration zone).</summary>
    public class Session
    {
        public Account Account;
        public ServerRoom Room;
        public int Id;
        public string Zone;
        public string Name;
        internal TcpClient Client;
    }

    public class ServerRoom
    {
        public string Name;
        public int MaxUsers;
        public List<Session> Users = new List<Session>();
        /// <summary>Free for the extension.</summary>
        public object State;
        public int Id;
        public string Zone;
        public string Group;
        /// <summary>The attached extension id; room requests reach OnExtension only when set.</summary>
        public string Extension;
        public SFSObject Variables = new SFSObject();
    }

    public partial class GameServer
    {
        public const int DefaultPort = 9933;
        public const string GameZone = "GameZone";
        public const string RegistrationZone = "RegistrationZone";
        public const string PlaceholderLogin = "EmptyLogin";
        public const string PlaceholderPassword = "EmptyPassword";
        public const string SignUpCommand = "$SignUp.Submit";
        public const string BuddyIdVariable = "$buddyId";
        public const float TickSeconds = 0.1f;
        /// <summary>Rooms a zone holds at most; a creation beyond it is refused (a zone's room limit).</summary>
        public const int MaxRooms = 100;

        private readonly object _lock = new object();
        private readonly List<Account> _accounts = new List<Account>();
        private readonly List<Session> _sessions = new List<Session>();
        private readonly List<ServerRoom> _rooms = new List<ServerRoom>();
        private readonly Leaderboard _leaderboard = new Leaderboard();
        private readonly int _requestedPort;
        private TcpListener _listener;
        private volatile bool _running;
        private int _lastSessionId, _lastRoomId;

        public GameServer(int port) { _requestedPort = port; }

        public int Port { get; private set; }

        partial void OnExtension(Session from, ServerRoom room, string cmd, ISFSObject data);
        partial void OnJoinedRoom(Session s, ServerRoom room);
        partial void OnLeavingRoom(Session s, ServerRoom room);
        partial void OnTick(float deltaSeconds);
        partial void OnAccountCreated(Account a);

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, _requestedPort);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _running = true;
            StartThread(AcceptLoop);
            StartThread(TickLoop);
        }

        public void Stop()
        {
            _running = false;
            _listener.Stop();
            lock (_lock)
            {
                foreach (Session session in _sessions.ToArray()) session.Client.Close();
            }
        }

        #region Contract for the extension
        public void Send(Session to, string cmd, ISFSObject data) { Write(to, Extension(cmd, data, -1)); }

        public void SendToRoom(ServerRoom room, string cmd, ISFSObject data)
        {
            ISFSObject message = Extension(cmd, data, room.Id);
            foreach (Session user in room.Users) Write(user, message);
        }

        /// <summary>
        /// Room variables here can only be booleans, and each change goes to the whole zone as a
        /// full room update. SmartFoxServer 2X room variables can also hold numbers, strings, and
        /// SFS objects and arrays, and its update event names only the changed variables.
        /// </summary>
        public void SetRoomVariable(ServerRoom room, string name, bool value)
        {
            room.Variables.PutBool(name, value);
            SendToZone(room.Zone, Message("roomUpdate", "room", RoomData(room)));
        }

        public Account FindAccount(int id) { return _accounts.Find(a => a.Id == id); }

        public Account FindAccountByLogin(string login) { return _accounts.Find(a => a.Login == login); }

        public Session FindSession(Account account) { return _sessions.Find(s => s.Account == account && s.Zone == GameZone); }

        /// <summary>Re-sends the user variable `data` to the user and its room, and the nick to its buddies.</summary>
        public void PublishUserData(Session s)
        {
            ISFSObject message = Message("userUpdate", "user", UserData(s));
            Write(s, message);
            if (s.Room != null) foreach (Session other in s.Room.Users) if (other != s) Write(other, message);
            PublishToBuddiesOf(s.Account);
        }

        public void PublishBuddyList(Account a)
        {
            Session session = FindSession(a);
            if (session == null) return;
            var buddies = new SFSArray();
            foreach (string login in a.Buddies)
            {
                Account buddy = FindAccountByLogin(login);
                if (buddy != null) buddies.AddSFSObject(BuddyData(buddy));
            }
            Write(session, Message("buddyList", "buddies", buddies));
        }

        public void SaveAccounts() { }
        #endregion

        #region Connections
        private static void StartThread(ThreadStart loop) { new Thread(loop) { IsBackground = true }.Start(); }

        private void AcceptLoop()
        {
            while (_running)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                var session = new Session { Client = client };
                lock (_lock)
                {
                    session.Id = ++_lastSessionId;
                    _sessions.Add(session);
                }
                StartThread(() => Receive(session));
            }
        }

        private void Receive(Session session)
        {
            try
            {
                ISFSObject message;
                while ((message = Wire.Read(session.Client.GetStream())) != null)
                {
                    lock (_lock)
                    {
                        try { Handle(session, message); }
                        catch (Exception exception) { Console.WriteLine("Error in " + message.GetUtfString("c") + ": " + exception); }
                    }
                }
            }
            catch (Exception)
            {
                // A closed connection ends the loop like the end of the stream.
            }
            lock (_lock) Drop(session);
        }

        private void TickLoop()
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (_running)
            {
                Thread.Sleep((int)(TickSeconds * 1000));
                lock (_lock)
                {
                    double now = clock.Elapsed.TotalSeconds;
                    try { OnTick((float)(now - last)); }
                    catch (Exception exception) { Console.WriteLine("Error in tick: " + exception); }
                    last = now;
                }
            }
        }

        /// <summary>Ends a session: it leaves its room, and its buddies see it offline.</summary>
        private void Drop(Session session)
        {
            if (!_sessions.Remove(session)) return;
            session.Client.Close();
            if (session.Room != null) Leave(session);
            if (session.Account != null && session.Zone == GameZone)
            {
                Console.WriteLine(session.Name + " left");
                PublishToBuddiesOf(session.Account);
            }
        }

        private static void Write(Session to, ISFSObject message)
        {
            try { Wire.Write(to.Client.GetStream(), message); }
            catch (Exception)
            {
                // The session's reader thread drops it.
            }
        }

        private void SendToZone(string zone, ISFSObject message)
        {
            foreach (Session session in _sessions) if (session.Zone == zone) Write(session, message);
        }
        #endregion

        #region Messages
        private void Handle(Session session, ISFSObject message)
        {
            string kind = message.GetUtfString("c");
            if (kind == "ping") Write(session, Message("pong", "sentAt", message.GetLong("sentAt")));
            else if (kind == "lb") Write(session, _leaderboard.Handle(message, DateTime.UtcNow));
            else if (kind == "login") Login(session, message.GetUtfString("user"), message.GetUtfString("pass"), message.GetUtfString("zone"));
            else if (session.Zone == null) return;
            else if (kind == "ext") OnExtensionRequest(session, message.GetUtfString("cmd"), message.GetSFSObject("params"), message.GetInt("room"));
            else if (session.Account == null) { if (kind == "initBuddyList") Write(session, Message("buddyList", "buddies", new SFSArray())); }
            else if (kind == "initBuddyList") PublishBuddyList(session.Account);
            else if (kind == "createRoom") CreateRoom(session, message);
            else if (kind == "joinRoom") JoinRoom(session, message.GetUtfString("name"));
            else if (kind == "leaveRoom" && session.Room != null && session.Room.Id == message.GetInt("room")) Leave(session);
            else if (kind == "buddyMessage") BuddyMessage(session, message.GetUtfString("to"), message.GetUtfString("message"));
        }

        private void Login(Session session, string login, string password, string zone)
        {
            string error = null;
            Account account = null;
            if (session.Zone != null) error = "Already logged in";
            else if (zone == RegistrationZone)
            {
                if (login != PlaceholderLogin || password != PlaceholderPassword) error = "The registration zone takes only its placeholder login";
            }
            else if (zone != GameZone) error = "Unknown zone " + zone;
            else if ((account = FindAccountByLogin(login)) == null) error = "Unknown user " + login;
            else if (account.Password != password) error = "Wrong password";
            if (error != null)
            {
                Write(session, Message("loginError", "errorMessage", error));
                return;
            }
            if (account != null)
            {
                Session old = FindSession(account);
                if (old != null) Drop(old);
            }
            session.Account = account;
            session.Zone = zone;
            session.Name = login;
            var rooms = new SFSArray();
            // The login reply lists every room of the zone, whatever its group. Room adds and
            // updates likewise go to every user of the zone through SendToZone. In SmartFoxServer
            // 2X a user is told only about rooms in the groups it subscribes to, which at login
            // are the zone's default groups.
            foreach (ServerRoom room in _rooms) if (room.Zone == zone) rooms.AddSFSObject(RoomData(room));
            ISFSObject reply = Message("login", "user", UserData(session));
            reply.PutSFSArray("rooms", rooms);
            Write(session, reply);
            if (account == null) return;
            Console.WriteLine(login + " logged in");
            PublishToBuddiesOf(account);
        }

        private void OnExtensionRequest(Session session, string cmd, ISFSObject data, int roomId)
        {
            if (session.Zone == RegistrationZone && cmd == SignUpCommand) SignUp(session, data.GetUtfString("userName"), data.GetUtfString("password"));
            else if (session.Account == null) return;
            else if (roomId < 0) OnExtension(session, null, cmd, data);
            else if (session.Room != null && session.Room.Id == roomId && session.Room.Extension != null) OnExtension(session, session.Room, cmd, data);
        }

        private void SignUp(Session session, string login, string password)
        {
            var reply = new SFSObject();
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password)) reply.PutUtfString("errorMessage", "Login and password must not be empty");
            else if (FindAccountByLogin(login) != null) reply.PutUtfString("errorMessage", "The login " + login + " is already taken");
            else
            {
                int id = 1;
                foreach (Account other in _accounts) id = Math.Max(id, other.Id + 1);
                var account = new Account { Id = id, Login = login, Password = password, PublicInfo = new SFSObject(), Buddies = new List<string>() };
                OnAccountCreated(account);
                _accounts.Add(account);
                SaveAccounts();
                Console.WriteLine(login + " signed up");
            }
            reply.PutBool("success", !reply.ContainsKey("errorMessage"));
            Send(session, SignUpCommand, reply);
        }

        private void CreateRoom(Session session, ISFSObject request)
        {
            string name = request.GetUtfString("name");
            string error = string.IsNullOrEmpty(name) || _rooms.Exists(r => r.Zone == session.Zone && r.Name == name) ? "The room name " + name + " is empty or taken"
                : _rooms.FindAll(r => r.Zone == session.Zone).Count >= MaxRooms ? "The zone holds its limit of " + MaxRooms + " rooms" : null;
            if (error != null)
            {
                Write(session, Message("roomCreationError", "errorMessage", error));
                return;
            }
            var room = new ServerRoom
            {
                Id = ++_lastRoomId, Name = name, Zone = session.Zone, Group = request.GetUtfString("group"),
                MaxUsers = request.GetInt("max"), Extension = request.GetUtfString("extension")
            };
            _rooms.Add(room);
            SendToZone(room.Zone, Message("roomAdd", "room", RoomData(room)));
            if (request.GetBool("autoJoin")) Join(session, room);
        }

        private void JoinRoom(Session session, string name)
        {
            ServerRoom room = _rooms.Find(r => r.Zone == session.Zone && r.Name == name);
            string error = room == null ? "The room " + name + " does not exist"
                : room.Users.Contains(session) ? "Already in the room " + name
                : room.Users.Count >= room.MaxUsers ? "The room " + name + " is full" : null;
            if (error != null) Write(session, Message("roomJoinError", "errorMessage", error));
            else Join(session, room);
        }

        private void Join(Session session, ServerRoom room)
        {
            if (session.Room != null) Leave(session);
            var users = new SFSArray();
            foreach (Session user in room.Users) users.AddSFSObject(UserData(user));
            users.AddSFSObject(UserData(session));
            ISFSObject entered = Message("userEnter", "user", UserData(session));
            entered.PutInt("room", room.Id);
            foreach (Session user in room.Users) Write(user, entered);
            room.Users.Add(session);
            session.Room = room;
            ISFSObject joined = Message("roomJoin", "room", RoomData(room));
            joined.PutSFSArray("users", users);
            Write(session, joined);
            SendToZone(room.Zone, Message("roomUpdate", "room", RoomData(room)));
            Console.WriteLine(session.Name + " joined " + room.Name);
            OnJoinedRoom(session, room);
        }

        /// <summary>Every user of the room, the leaver too, sees the exit; an empty room is removed.</summary>
        private void Leave(Session session)
        {
            ServerRoom room = session.Room;
            OnLeavingRoom(session, room);
            ISFSObject exit = Message("userExit", "user", session.Id);
            exit.PutInt("room", room.Id);
            foreach (Session user in room.Users) Write(user, exit);
            room.Users.Remove(session);
            session.Room = null;
            Console.WriteLine(session.Name + " left " + room.Name);
            if (room.Users.Count > 0)
            {
                SendToZone(room.Zone, Message("roomUpdate", "room", RoomData(room)));
                return;
            }
            _rooms.Remove(room);
            SendToZone(room.Zone, Message("roomRemove", "room", room.Id));
        }

        private void BuddyMessage(Session session, string to, string text)
        {
            Session target = session.Account.Buddies.Contains(to) ? FindSession(FindAccountByLogin(to)) : null;
            if (target == null) return;
            ISFSObject message = Message("buddyMessage", "sender", BuddyData(session.Account));
            message.PutUtfString("message", text);
            Write(target, message);
        }

        /// <summary>Re-sends the buddy lists that hold this account (its online state or nick changed).</summary>
        private void PublishToBuddiesOf(Account account)
        {
            foreach (Session session in _sessions.ToArray())
            {
                if (session.Account != null && session.Zone == GameZone && session.Account.Buddies.Contains(account.Login)) PublishBuddyList(session.Account);
            }
        }
        #endregion

        #region Message data
        private static ISFSObject Message(string kind, string key, object value)
        {
            var message = new SFSObject();
            message.PutUtfString("c", kind);
            if (value is int number) message.PutInt(key, number);
            else if (value is long time) message.PutLong(key, time);
            else if (value is string text) message.PutUtfString(key, text);
            else if (value is ISFSArray array) message.PutSFSArray(key, array);
            else message.PutSFSObject(key, (ISFSObject)value);
            return message;
        }

        private static ISFSObject Extension(string cmd, ISFSObject data, int roomId)
        {
            ISFSObject message = Message("ext", "cmd", cmd);
            message.PutSFSObject("params", data);
            message.PutInt("room", roomId);
            return message;
        }

        private static ISFSObject RoomData(ServerRoom room)
        {
            var data = new SFSObject();
            data.PutInt("id", room.Id);
            data.PutUtfString("name", room.Name);
            data.PutUtfString("group", room.Group);
            data.PutInt("max", room.MaxUsers);
            data.PutInt("count", room.Users.Count);
            data.PutSFSObject("vars", room.Variables);
            return data;
        }

        /// <summary>{id, name, vars}; a game-zone user's `data` variable is {id, login, password, publicInfo}.</summary>
        private static ISFSObject UserData(Session session)
        {
            var variables = new SFSObject();
            if (session.Account != null)
            {
                var account = new SFSObject();
                account.PutInt("id", session.Account.Id);
                account.PutUtfString("login", session.Account.Login);
                account.PutUtfString("password", session.Account.Password);
                account.PutSFSObject("publicInfo", session.Account.PublicInfo);
                variables.PutSFSObject("data", account);
            }
            var data = new SFSObject();
            data.PutInt("id", session.Id);
            data.PutUtfString("name", session.Name);
            data.PutSFSObject("vars", variables);
            return data;
        }

        private ISFSObject BuddyData(Account buddy)
        {
            var variables = new SFSObject();
            variables.PutUtfString(ReservedBuddyVariables.BV_NICKNAME, buddy.PublicInfo.GetUtfString("nick") ?? buddy.Login);
            variables.PutInt(BuddyIdVariable, buddy.Id);
            var data = new SFSObject();
            data.PutUtfString("name", buddy.Login);
            data.PutBool("online", FindSession(buddy) != null);
            data.PutSFSObject("vars", variables);
            return data;
        }
        #endregion
    }
}
