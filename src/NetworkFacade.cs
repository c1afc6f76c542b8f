/*
 * Wraps a SmartFox connection, held in a NetworkCore with a NetworkGate layered on it, behind one
 * game-facing API. Init builds both objects and subscribes to the core's events. Each subscription
 * re-raises the event unchanged through the matching public event. Login, registration and room
 * calls chain the core's promises, and a failure disconnects or clears the gate's active room.
 * Init must run before any other member, because every member dereferences the fields it sets, and
 * Deinit undoes it.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NetworkFacade
{
    private NetworkParams _networkParams;

    private NetworkCore _networkCore;
    private NetworkGate _networkGate;

    /// <summary>
    /// Each event starts with an empty handler, so the re-raising methods can invoke it with no
    /// null check even when no one has subscribed.
    /// </summary>
    public event Action<User, Room> UserJoinRoom = (a, b) => { };
    public event Action<User, Room> UserExitRoom = (a, b) => { };

    public event Action<List<Buddy>> BuddyListUpdated = (a) => { };
    public event Action<string, Buddy> BuddyMessageReceived = (a, b) => { };

    public event Action<Room> RoomAdded = (a) => { };
    public event Action<Room> RoomRemoved = (a) => { };

    public event Action<string> ConnectionLost = (a) => {  };

    public float Ping { get { return _networkCore.PingInSeconds; } }

    public List<Buddy> BuddyList { get { return _networkCore.SFS.BuddyManager.BuddyList; } }
    public SmartFox SFS { get { return _networkCore.SFS; } }
    /// <summary>
    /// Reads the current user's "data" variable; the cast throws InvalidCastException if that value
    /// is not an ISFSObject.
    /// </summary>
    public ISFSObject UserData { get { return (ISFSObject)_networkCore.User.GetVariable("data").Value; } }

    public List<Room> Rooms { get { return _networkCore.Rooms; } }

    /// <summary>
    /// Only pumps the core; the caller must call it regularly for core events and promises that
    /// depend on it to progress.
    /// </summary>
    public void Update()
    {
        _networkCore.Update();
    }

    /// <summary>
    /// Stores the parameters because Login and Register later read the zone names from them.
    /// </summary>
    public void Init(NetworkParams networkParams)
    {
        _networkParams = networkParams;
        _networkCore = new NetworkCore(networkParams.Host, networkParams.Port, networkParams.ExtensionId, networkParams.ExtensionClass, networkParams.RoomGroupId, networkParams.RoomMemberCount, networkParams.DontLogCommands);
        _networkGate = new NetworkGate(_networkCore);
        _networkCore.UserJoinRoom += OnUserJoinRoom;
        _networkCore.UserExitRoom += OnUserExitRoom;

        _networkCore.RoomAdded += OnRoomAdded;
        _networkCore.RoomRemoved += OnRoomRemoved;

        _networkCore.ConnectionLost += OnConnectionLost;

        _networkCore.BuddyListUpdated += OnBuddyListUpdated;
        _networkCore.BuddyMessageReceived += OnBuddyMessageReceived;
    }

    private void OnBuddyMessageReceived(string message, Buddy buddy)
    {
        BuddyMessageReceived(message, buddy);
    }

    /// <summary>
    /// Connects to the game zone and then logs in; on any rejection in that chain the core is
    /// disconnected.
    /// </summary>
    public RSG.IPromise Login(string login, string password)
    {
        return _networkCore
            .Connect(_networkParams.GameZoneName)
            .Then(() => _networkCore.Login(login, password))
            .Then(() => { OnLoginSuccess(); }, OnLoginFailed);
    }

    public void SendBuddyMessage(string message, List<Buddy> buddies)
    {
        _networkCore.SendBuddyMessage(message, buddies);
    }

    /// <summary>
    /// Each call makes new random credentials, registers them through the registration zone, and
    /// then logs in with the same pair.
    /// </summary>
    public RSG.IPromise GuestAccess()
    {
        var guestLogin = GetGuestLogin();
        var guestPassword = GetGuestPassword();

        return Register(guestLogin, guestPassword)
            .Then(() => Login(guestLogin, guestPassword));
    }

    /// <summary>
    /// Guid.ToString gives lowercase hex digits and hyphens, so only the letters a to f survive
    /// this filter. Two GUIDs give 64 hex digits, but the letter count varies. If only 9 letters
    /// survive, Mathf.Min makes Substring return all 9 instead of throwing.
    /// </summary>
    private string GetGuestLogin()
    {
        const int maxLength = 15;
        var chars = Guid.NewGuid().ToString() + Guid.NewGuid().ToString();
        var allowedChars = Enumerable.Range('a', 'z' - 'a' + 1).Concat(Enumerable.Range('A', 'Z' - 'A' + 1));
        var filtered = chars.Where(c => allowedChars.Contains(c));
        var filteredString = new string(filtered.ToArray());
        return filteredString.Substring(0, Mathf.Min(filteredString.Length, maxLength));
    }

    /// <summary>
    /// Here every hex digit passes and only the hyphens drop out, leaving 64 characters, so the
    /// result is always exactly 15 long.
    /// </summary>
    private string GetGuestPassword()
    {
        const int maxLength = 15;
        var chars = Guid.NewGuid().ToString() + Guid.NewGuid().ToString();
        var allowedChars = Enumerable.Range('0', '9' - '0' + 1).Concat(Enumerable.Range('a', 'z' - 'a' + 1)).Concat(Enumerable.Range('A', 'Z' - 'A' + 1));
        var filtered = chars.Where(c => allowedChars.Contains(c));
        var filteredString = new string(filtered.ToArray());
        return filteredString.Substring(0, Mathf.Min(filteredString.Length, maxLength));
    }

    /// <summary>
    /// Signs up through the separate registration zone using a fixed placeholder login, then
    /// disconnects. The caller must connect again, as GuestAccess does through Login.
    /// </summary>
    public RSG.IPromise Register(string login, string password)
    {
        return _networkCore
            .Connect(_networkParams.RegistrationZoneName)
            .Then(() => _networkCore.Login("EmptyLogin", "EmptyPassword"))
            .Then(() => _networkCore.SignUp(login, password))
            .Then(() => _networkCore.Disconnect())
            .Then(() => { OnRegistrationSuccess(); }, OnRegistrationFail);
    }

    /// <summary>
    /// On success the new room becomes the gate's active room; on failure the active room is
    /// cleared.
    /// </summary>
    public RSG.IPromise<Room> CreateRoom(string roomName)
    {
        return _networkCore
            .CreateRoom(roomName, true)
            .Then((Room room) => { OnRoomCreated(room); }, OnRoomFailed);
    }

    public RSG.IPromise<Room> JoinRoom(string roomName)
    {
        return _networkCore
            .JoinRoom(roomName)
            .Then((Room room) => { OnRoomCreated(room); }, OnRoomFailed);  
    }

    /// <summary>
    /// The active room is cleared before the leave request, so it stays null even if the leave
    /// promise later rejects.
    /// </summary>
    public RSG.IPromise LeaveRoom(string roomName)
    {
        _networkGate.ActiveRoom = null;
        return _networkCore
            .LeaveRoom(roomName);

    }

    public void SendCommand(NetworkCommandBase command)
    {
        _networkGate.SendCommand(command);
    }

    public void BindResponse(string cmd, Action<ISFSObject> handler)
    {
        _networkGate.BindResponse(cmd, handler);
    }

    public void UnbindResponse(string cmd, Action<ISFSObject> handler)
    {
        _networkGate.UnbindResponse(cmd, handler);
    }

    public RSG.IPromise Disconnect()
    {
        return _networkCore.Disconnect();
    }

    /// <summary>
    /// The gate is disposed before the core it was built on, and the handlers are then removed so
    /// the old core cannot call this facade. A later Init creates fresh objects.
    /// </summary>
    public void Deinit()
    {
        _networkGate.Dispose();
        _networkCore.Dispose();
        _networkCore.UserJoinRoom -= OnUserJoinRoom;
        _networkCore.UserExitRoom -= OnUserExitRoom;
        _networkCore.RoomAdded -= OnRoomAdded;
        _networkCore.RoomRemoved -= OnRoomRemoved;
        _networkCore.ConnectionLost -= OnConnectionLost;
        _networkCore.BuddyListUpdated -= OnBuddyListUpdated;
        _networkCore.BuddyMessageReceived -= OnBuddyMessageReceived;
    }

    private void OnBuddyListUpdated(List<Buddy> buddyList)
    {
        BuddyListUpdated(buddyList);
    }

    private void OnConnectionLost(string reason)
    {
        ConnectionLost(reason);
    }

    private void OnRoomRemoved(Room room)
    {
       RoomRemoved(room);
    }

    private void OnRoomAdded(Room room)
    {
       RoomAdded(room);
    }

    private void OnUserExitRoom(User user, Room room)
    {
        UserExitRoom(user, room);
    }

    private void OnUserJoinRoom(User user, Room room)
    {
        UserJoinRoom(user, room);
    }

    private void OnRoomCreated(Room room)
    {
        _networkGate.ActiveRoom = room;
    }

    private void OnRoomFailed(Exception exception)
    {
        _networkGate.ActiveRoom = null;
    }

    private void OnRegistrationSuccess()
    {
    }

    /// <summary>
    /// Disconnects so that a failed registration leaves no connection open to the registration
    /// zone.
    /// </summary>
    private void OnRegistrationFail(Exception exception)
    {
        _networkCore.Disconnect();
    }

    private void OnLoginSuccess()
    {
    }

    private void OnLoginFailed(Exception exception)
    {
        _networkCore.Disconnect();
    }
}
