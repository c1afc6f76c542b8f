using System.Collections.Generic;
using RSG;
using Sfs2X.Entities;

/// <summary>
/// Brings the player into a battle room.
/// </summary>
public interface IMatchMaker
{
    IPromise<Room> BuddyJoin(string roomName);

    /// <summary>
    /// Joins a free room of the map, or creates one when none is free.
    /// </summary>
    IPromise<Room> MakeMatch(IEnumerable<Room> rooms, string seekMapName);
}
