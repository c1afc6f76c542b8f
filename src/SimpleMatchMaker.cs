using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities;
using UnityEngine;

public class SimpleMatchMaker : IMatchMaker {
    private IRoomNameResolver _generator;
    private IRoomProvider _provider;
    private IRoomFinder _selector;

    public SimpleMatchMaker(IRoomFinder finder, IRoomNameResolver resolver, IRoomProvider provider) {
        _selector = finder;
        _provider = provider;
        _generator = resolver;
    }

    /// <summary>
    /// Joins a named room directly, skipping the search.
    /// </summary>
    public RSG.IPromise<Room> BuddyJoin(string roomName)
    {
        return _provider.JoinRoom(roomName);
    }

    public RSG.IPromise<Room> MakeMatch(IEnumerable<Room> rooms, string seekMapName) {
        RSG.IPromise<Room> promise;
        // An empty or null result means no open room on this map, so a fresh one is created under
        // a new name.
        string roomName = _selector.FindRoom(rooms, seekMapName);

        if (string.IsNullOrEmpty(roomName)) {
            roomName = _generator.SeekToFull(seekMapName);
            promise = _provider.CreateRoom(roomName);
        } else {
            promise = _provider.JoinRoom(roomName);
        }
        return promise;
    }
}
