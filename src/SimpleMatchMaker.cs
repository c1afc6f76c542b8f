/*
 * Picks a battle room for a map. The finder looks for a joinable room among the listed rooms. If
 * none is found, the resolver builds a new full room name and the provider creates that room;
 * otherwise the provider joins the room the finder chose. BuddyJoin skips the search and joins a
 * known room name directly.
 */
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities;
using UnityEngine;

public class SimpleMatchMaker : IMatchMaker {
    private IRoomNameResolver _resolver;
    private IRoomProvider _provider;
    private IRoomFinder _finder;

    public SimpleMatchMaker(IRoomFinder finder, IRoomNameResolver resolver, IRoomProvider provider) {
        _finder = finder;
        _provider = provider;
        _resolver = resolver;
    }

    public RSG.IPromise<Room> BuddyJoin(string roomName)
    {
        return _provider.JoinRoom(roomName);
    }

    public RSG.IPromise<Room> MakeMatch(IEnumerable<Room> rooms, string seekMapName) {
        RSG.IPromise<Room> promise;
        string roomName = _finder.FindRoom(rooms, seekMapName);

        // The finder returns an empty string when nothing fits. For example, a search for map "2"
        // with no open room creates a room named something like "a1b2c|2".
        if (string.IsNullOrEmpty(roomName)) {
            roomName = _resolver.SeekToFull(seekMapName);
            promise = _provider.CreateRoom(roomName);
        } else {
            promise = _provider.JoinRoom(roomName);
        }
        return promise;
    }
}
