/*
 * Adapts NetworkFacade to IRoomProvider by passing room creation and joining, by name, straight to
 * the connection and returning its promises unchanged.
 */
using RSG;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;

public class SimpleRoomProvider : IRoomProvider 
{
     private NetworkFacade _connection;

     public SimpleRoomProvider(NetworkFacade connection)
     {
         _connection = connection;
     }

    public IPromise<Room> CreateRoom(string roomName)
    {
        return _connection.CreateRoom(roomName);
    }

    public IPromise<Room> JoinRoom(string roomName)
    {
        return _connection.JoinRoom(roomName);
    }
}
