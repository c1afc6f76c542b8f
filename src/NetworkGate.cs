/*
 * Wraps NetworkCore to send command objects to the server and to pass incoming extension responses
 * to the handlers registered for each command name. A command goes to the zone or, when a room is
 * active, to that room. Fast-loop commands are also dispatched to the local handlers at once.
 * Their sequence hash is remembered, so the server's later response with the same "sequence" value
 * is swallowed instead of reaching the handlers a second time. Construction subscribes to the
 * core's response event, and Dispose removes that subscription.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

public class NetworkGate : IDisposable
{
    private NetworkCore _networkCore;
    /// <summary>
    /// Handler lists keyed by command name; a name may hold an empty list after UnbindResponse.
    /// </summary>
    private Dictionary<string, List<Action<ISFSObject>>> _boundActions;
    /// <summary>
    /// Sequence hashes of fast-loop commands still waiting for their server echo; it is a List, so
    /// the same hash can be pending more than once.
    /// </summary>
    private List<string> _fastLoopCommands;

    public NetworkGate(NetworkCore networkCore)
    {
        _boundActions = new Dictionary<string, List<Action<ISFSObject>>>();
        _fastLoopCommands = new List<string>();

        _networkCore = networkCore;
        _networkCore.ExtensionResponseReceived += OnExtensionResponse;
    }

    /// <summary>
    /// Room for non-zone commands; while it is null, room commands are not sent.
    /// </summary>
    public Room ActiveRoom { get; set; }

    #region Public methods
    public void SendCommand(NetworkCommandBase command)
    {
        SendCommandGlobal(command);
        if (command.FastLoopCommand)
        {
            // Registering the hash makes OnExtensionResponse drop the server's echo of this
            // command, because SendCommandLocal has already handed it to the handlers.
            SetCommandBlock(command);
            SendCommandLocal(command);
        }
    }
    #endregion Public methods

    #region Command handling
    private void SendCommandGlobal(NetworkCommandBase command)
    {
        bool toZone = command.ZoneExecutable;
        string name = command.CommandName;
        ISFSObject data = command.ToSFS();
        if (toZone)
        {
            SendZoneCommand(name, data);
        }
        else
        {
            SendRoomCommand(name, data);
        }
    }

    private void SendCommandLocal(NetworkCommandBase command)
    {
        // Handlers receive the command's own ToSFS data as if the server had answered.
        DispatchCommandAnswer(command.CommandName, command.ToSFS());
    }

    #region Network methods
    private void SendRoomCommand(string cmd, ISFSObject data)
    {
        if (ActiveRoom != null)
        {
            _networkCore.SendExtensionRequest(cmd, data, ActiveRoom);
        }
    }

    private void SendZoneCommand(string cmd, ISFSObject data)
    {
        // A null room makes the request zone-level.
        _networkCore.SendExtensionRequest(cmd, data, null);
    }
    #endregion Network methods
    #endregion Command handling

    #region Response handling
    #region Subscription
    public void BindResponse(string cmd, Action<ISFSObject> handler)
    {
        EnsureResponse(cmd);
        // Duplicates are not checked, so a handler bound twice runs twice per response.
        _boundActions[cmd].Add(handler);
    }

    public void UnbindResponse(string cmd, Action<ISFSObject> handler)
    {
        EnsureResponse(cmd);
        // Removes one occurrence; unbinding a handler that was never bound does nothing.
        _boundActions[cmd].Remove(handler);
    }

    private void EnsureResponse(string cmd)
    {
        if (!_boundActions.ContainsKey(cmd))
        {
            _boundActions.Add(cmd, new List<Action<ISFSObject>>());
        }
    }
    #endregion Subscription

    #region Response dispatching
    private void OnExtensionResponse(string cmd, ISFSObject dataObject)
    {
        if (!IsCommandBlocked(cmd, dataObject))
        {
            DispatchCommandAnswer(cmd, dataObject);
        }
        // Runs for every response, blocked or not, and removes at most one pending entry matching
        // this sequence.
        ClearCommandBlock(cmd, dataObject);
    }

    private void DispatchCommandAnswer(string cmd, ISFSObject dataObject)
    {
        List<Action<ISFSObject>> received;
        if (_boundActions.TryGetValue(cmd, out received))
        {
            foreach (var call in received)
            {
                call(dataObject);
            }
        }
    }
    #endregion Response dispatching
    #endregion Response handling

    #region Fast loop command support
    private bool IsCommandBlocked(string cmd, ISFSObject dataObject)
    {
        // The "sequence" string is read from every response, and any response whose value equals a
        // pending hash is blocked, whatever its command name.
        string sequence = dataObject.GetUtfString("sequence");
        if (_fastLoopCommands.Contains(sequence))
        {
            return true;
        }
        return false;
    }

    private void ClearCommandBlock(string cmd, ISFSObject dataObject)
    {
        string sequence = dataObject.GetUtfString("sequence");
        _fastLoopCommands.Remove(sequence);
    }

    private void SetCommandBlock(NetworkCommandBase command)
    {
        _fastLoopCommands.Add(command.SequenceHash);
    }
    #endregion Fast loop command support

    public void Dispose()
    {
        // Drops all handlers and detaches from the core, so no response reaches them afterwards.
        _boundActions.Clear();

        _networkCore.ExtensionResponseReceived -= OnExtensionResponse;
    }
}
