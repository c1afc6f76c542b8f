using RSG;
using Sfs2X.Entities;

/// <summary>
/// Creates and joins rooms by full name.
/// </summary>
public interface IRoomProvider
{
    IPromise<Room> CreateRoom(string roomName);

    IPromise<Room> JoinRoom(string roomName);
}
