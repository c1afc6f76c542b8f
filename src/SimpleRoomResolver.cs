/*
 * Converts between a map id and a full room name of the form "prefix|mapId".
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class SimpleRoomResolver : IRoomNameResolver {
    public SimpleRoomResolver() {
    }

    public string SeekToFull(string seekMapName) {
        // The prefix is the first five characters of a new GUID string, so map "1" becomes a name
        // like "3f2a9|1".
        string fitId = System.Guid.NewGuid().ToString().Substring(0, 5);
        string full = string.Format("{0}|{1}", fitId, seekMapName);
        return full;
    }

    public string FullToSeek(string roomName) {
        string[] parts = roomName.Split(BuddyFightMatcher.RoomSeparator);
        // Returns only the second segment and needs at least one separator in the name.
        return parts[1];
    }
}
