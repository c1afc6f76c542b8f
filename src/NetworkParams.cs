/*
 * Immutable bundle of server connection settings: host, port, extension id and class, room group,
 * zone names, room size, and the commands that are left out of logging.
 */
using System.Collections.Generic;

public class NetworkParams
{
    /// <summary>
    /// Mind the positional order: gameZoneName and registrationZoneName come before
    /// roomMemberCount, unlike the property order below.
    /// </summary>
    public NetworkParams(string host, int port, string extensionId, string extensionClass,
        string roomGroupId, string gameZoneName, string registrationZoneName,  int roomMemberCount,
        List<string> dontLogCommands)
    {
        Host = host;
        Port = port;
        ExtensionId = extensionId;
        ExtensionClass = extensionClass;
        RoomGroupId = roomGroupId;
        RoomMemberCount = roomMemberCount;
        GameZoneName = gameZoneName;
        RegistrationZoneName = registrationZoneName;
        DontLogCommands = dontLogCommands;
    }

    public string Host { get; private set; }
    public int Port { get; private set; }
    public string ExtensionId { get; private set; }
    public string ExtensionClass { get; private set; }
    public string RoomGroupId { get; private set; }
    public int RoomMemberCount { get; private set; }
    public string GameZoneName { get; private set; }
    public string RegistrationZoneName { get; private set; }
    /// <summary>
    /// Holds the caller's list itself, so later changes to that list show up here.
    /// </summary>
    public List<string> DontLogCommands { get; private set; }
}
