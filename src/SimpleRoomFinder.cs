/*
 * Selects a random joinable room for a map. A room is accepted when its name maps to the requested
 * map id, it still has space, and its "hasMonsterModeStarted" variable is not true. When no room
 * passes, the finder returns an empty string.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using UnityEngine;

public class SimpleRoomFinder : IRoomFinder {
    private IRoomNameResolver _nameResolver;

    public SimpleRoomFinder(IRoomNameResolver nameResolver) {
        _nameResolver = nameResolver;
    }

    public string FindRoom(IEnumerable<Room> rooms, string seekMapName) {
        List<Room> accepted = FilterRooms(rooms, seekMapName);

        if (accepted.Count > 0) {
            // Unity's integer Random.Range excludes the maximum, so the index always falls within
            // 0 to Count - 1.
            int index = Random.Range(0, accepted.Count);
            Room room = accepted[index];
            return room.Name;
        }
        return string.Empty;
    }

    private List<Room> FilterRooms(IEnumerable<Room> rooms, string seekMapName) {
        List<Room> accepted = new List<Room>();
        foreach (Room room in rooms) {
            if (IsRoomAcceptable(room, seekMapName)) {
                accepted.Add(room);
            }
        }
        return accepted;
    }

    private bool IsRoomAcceptable(Room room, string seekMapName) {
        string full = room.Name;
        // Every listed room name must contain the separator, because the resolver reads the
        // segment after it.
        string seek = _nameResolver.FullToSeek(full);
        RoomVariable variable = room.GetVariable("hasMonsterModeStarted");
        // A room without this variable counts as not started. When the variable exists, its value
        // must be a bool for the cast to succeed.
        bool monsterModeStarted = (variable != null && (bool)variable.Value);
        // A room with UserCount equal to MaxUsers is full and is skipped.
        return ((seekMapName == seek) 
            && (room.UserCount < room.MaxUsers)
            && monsterModeStarted == false);
    }
}
