using System.Collections.Generic;
using Sfs2X.Entities;

/// <summary>
/// Picks a joinable room of a map.
/// </summary>
public interface IRoomFinder
{
    /// <summary>
    /// Returns the room's full name, or an empty string when none fits.
    /// </summary>
    string FindRoom(IEnumerable<Room> rooms, string seekMapName);
}
