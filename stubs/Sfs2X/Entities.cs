// Stands in for the SmartFox client's entities: Room, User, Buddy, the buddy manager and the room, user and
// buddy variables. The client builds them from the stand-in server's messages and keeps them current.
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    public class Room
    {
        private readonly Dictionary<string, RoomVariable> _variables = new Dictionary<string, RoomVariable>();

        internal Room(ISFSObject data) { Update(data); }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public string GroupId { get; private set; }
        public int MaxUsers { get; private set; }
        public int UserCount { get; private set; }
        /// <summary>Users known in this room: filled only for a room the client has joined.</summary>
        internal List<User> UserList { get; } = new List<User>();

        /// <summary>Null when the room has no variable of that name.</summary>
        public RoomVariable GetVariable(string name) { _variables.TryGetValue(name, out var variable); return variable; }

        /// <summary>Takes the room's counts and variables from a server message {id, name, group, max, count, vars}.</summary>
        internal void Update(ISFSObject data)
        {
            Id = data.GetInt("id");
            Name = data.GetUtfString("name");
            GroupId = data.GetUtfString("group");
            MaxUsers = data.GetInt("max");
            UserCount = data.GetInt("count");
            Variable.Fill(_variables, data.GetSFSObject("vars"), (name, value) => new RoomVariable(name, value));
        }
    }

    public class User
    {
        private readonly Dictionary<string, UserVariable> _variables = new Dictionary<string, UserVariable>();

        internal User(ISFSObject data, bool isItMe)
        {
            Id = data.GetInt("id");
            Name = data.GetUtfString("name");
            IsItMe = isItMe;
            Update(data);
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public bool IsItMe { get; private set; }

        public UserVariable GetVariable(string name) { _variables.TryGetValue(name, out var variable); return variable; }

        internal void Update(ISFSObject data)
        {
            Variable.Fill(_variables, data.GetSFSObject("vars"), (name, value) => new UserVariable(name, value));
        }
    }

    public class Buddy
    {
        private readonly Dictionary<string, BuddyVariable> _variables = new Dictionary<string, BuddyVariable>();

        /// <summary>From a server message {name, online, vars}.</summary>
        internal Buddy(ISFSObject data)
        {
            Name = data.GetUtfString("name");
            IsOnline = data.GetBool("online");
            Variable.Fill(_variables, data.GetSFSObject("vars"), (name, value) => new BuddyVariable(name, value));
        }

        /// <summary>The buddy's login.</summary>
        public string Name { get; private set; }
        public bool IsOnline { get; private set; }
        public string NickName { get { return (string)GetVariable(ReservedBuddyVariables.BV_NICKNAME)?.Value; } }

        public BuddyVariable GetVariable(string name) { _variables.TryGetValue(name, out var variable); return variable; }
    }

    public class BuddyManager
    {
        /// <summary>The own buddy list, one instance, refilled whenever the server sends it.</summary>
        public List<Buddy> BuddyList { get; } = new List<Buddy>();
    }
}

namespace Sfs2X.Entities.Variables
{
    public class Variable
    {
        internal Variable(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }

        public int GetIntValue() { return (int)Value; }

        /// <summary>Replaces the variables with the values of a server message's `vars` object.</summary>
        internal static void Fill<T>(Dictionary<string, T> variables, ISFSObject values, System.Func<string, object, T> make)
        {
            variables.Clear();
            foreach (string name in values.GetKeys()) variables[name] = make(name, values.GetData(name).Data);
        }
    }

    public class UserVariable : Variable { internal UserVariable(string name, object value) : base(name, value) { } }

    public class RoomVariable : Variable { internal RoomVariable(string name, object value) : base(name, value) { } }

    public class BuddyVariable : Variable { internal BuddyVariable(string name, object value) : base(name, value) { } }

    public static class ReservedBuddyVariables
    {
        public const string BV_NICKNAME = "$__BV_NICKNAME__";
    }
}

// src imports these two namespaces but calls nothing in them; each holds one type so the imports resolve.
namespace Sfs2X.Entities.Match
{
    public class MatchExpression { }
}

namespace Sfs2X.Logging
{
    public enum LogLevel { DEBUG, INFO, WARN, ERROR }
}
