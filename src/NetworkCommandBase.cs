using System;
using Sfs2X.Entities.Data;

/// <summary>
/// Base of every command sent to the server. A zone-executable command goes to the zone, any other
/// to the active room. A fast-loop command is also dispatched locally at once, and its
/// SequenceHash lets NetworkGate drop the server's echo of it.
/// </summary>
public abstract class NetworkCommandBase
{
    private readonly int _actorId;

    protected NetworkCommandBase(int actorId, string commandName, bool zoneExecutable, bool fastLoopCommand)
    {
        _actorId = actorId;
        CommandName = commandName;
        ZoneExecutable = zoneExecutable;
        FastLoopCommand = fastLoopCommand;
        SequenceHash = Guid.NewGuid().ToString("N");
    }

    public string CommandName { get; private set; }

    public bool ZoneExecutable { get; private set; }

    public bool FastLoopCommand { get; private set; }

    /// <summary>
    /// Unique per command and fixed per instance, because ToSFS runs twice for a fast-loop command.
    /// </summary>
    public string SequenceHash { get; private set; }

    /// <summary>
    /// Returns a new object on every call, holding "id" (the actor) and "sequence"; overrides add
    /// their own keys to it.
    /// </summary>
    public virtual ISFSObject ToSFS()
    {
        ISFSObject obj = new SFSObject();
        obj.PutInt("id", _actorId);
        obj.PutUtfString("sequence", SequenceHash);
        return obj;
    }
}
