using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using StandInServer;
using Xunit;

/// <summary>The stand-in server's extension commands, driven by bare SmartFox clients on a free loopback port.</summary>
public class ServerExtensionTests : IDisposable
{
    private readonly GameServer _server = new GameServer(0);
    private readonly List<Player> _players = new List<Player>();

    public ServerExtensionTests()
    {
        _server.Start();
    }

    public void Dispose()
    {
        _players.ForEach(player => player.Sfs.Disconnect());
        _server.Stop();
    }

    /// <summary>A signed-up, logged-in bare client that records what the server sends it.</summary>
    private class Player
    {
        public readonly SmartFox Sfs = new SmartFox();
        /// <summary>
        /// Extension responses and events in arrival order, keyed by command or event type; event
        /// entries carry null data.
        /// </summary>
        public readonly List<KeyValuePair<string, ISFSObject>> Received = new List<KeyValuePair<string, ISFSObject>>();
        public int Id;
        public string Login;
        public Room Room;

        public Player()
        {
            Sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => Add((string)e.Params["cmd"], (ISFSObject)e.Params["params"]));
            // Each iteration gets its own type variable, so every listener records the event it
            // was added for.
            foreach (string type in new[] { SFSEvent.CONNECTION, SFSEvent.LOGIN, SFSEvent.ROOM_JOIN, SFSEvent.BUDDY_LIST_INIT })
                Sfs.AddEventListener(type, e => Add(type, null));
        }

        private void Add(string name, ISFSObject data) { Received.Add(new KeyValuePair<string, ISFSObject>(name, data)); }

        /// <summary>Pumps events until a message of that name arrives (5 s at most) and takes it.</summary>
        public ISFSObject Await(string name, double seconds = 5)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                Sfs.ProcessEvents();
                // FindIndex takes the oldest message of that name, and removing it makes the next
                // Await wait for a newer one, while other messages stay.
                int index = Received.FindIndex(message => message.Key == name);
                if (index >= 0)
                {
                    ISFSObject data = Received[index].Value;
                    Received.RemoveAt(index);
                    return data;
                }
                // The deadline is checked only after a search, so a message already received is
                // returned even when it is late.
                Assert.True(DateTime.UtcNow < end, "no " + name);
                Thread.Sleep(5);
            }
        }

        public ISFSObject Ask(string cmd, ISFSObject data, Room room = null)
        {
            // The reply is expected under the same command name as the request.
            Sfs.Send(new ExtensionRequest(cmd, data, room));
            return Await(cmd);
        }
    }

    private Player NewPlayer(string login)
    {
        var player = new Player { Login = login };
        _players.Add(player);
        player.Sfs.Connect("localhost", _server.Port);
        player.Await(SFSEvent.CONNECTION);
        // The registration zone is entered with the fixed EmptyLogin pair, and then $SignUp.Submit
        // creates the account.
        player.Sfs.Send(new LoginRequest("EmptyLogin", "EmptyPassword", "RegistrationZone"));
        player.Await(SFSEvent.LOGIN);
        player.Ask("$SignUp.Submit", Obj("userName", login, "password", "secret"));
        // The same client connects again, now logging in to GameZone with the new account.
        player.Sfs.Connect("localhost", _server.Port);
        player.Await(SFSEvent.CONNECTION);
        player.Sfs.Send(new LoginRequest(login, "secret", "GameZone"));
        player.Await(SFSEvent.LOGIN);
        // The player's id is read from its own data user variable.
        player.Id = ((ISFSObject)player.Sfs.MySelf.GetVariable("data").Value).GetInt("id");
        return player;
    }

    /// <summary>Two players in one battle room, with the join messages taken.</summary>
    private Player[] TwoInBattle()
    {
        Player[] players = { NewPlayer("alice"), NewPlayer("bob") };
        // A battle room with the game extension attached; true asks SmartFox to join the creator
        // to it.
        var settings = new RoomSettings("abcde|0") { GroupId = "battles", MaxUsers = 4, Extension = new RoomExtension("GameExtension", "GameExtension.Main") };
        players[0].Sfs.Send(new CreateRoomRequest(settings, true));
        players[0].Await(SFSEvent.ROOM_JOIN);
        players[1].Sfs.Send(new JoinRoomRequest("abcde|0"));
        players[1].Await(SFSEvent.ROOM_JOIN);
        foreach (Player player in players)
        {
            // Each player keeps its own Room object for room-level extension requests.
            player.Room = player.Sfs.RoomList.Find(room => room.Name == "abcde|0");
            player.Await("monsterModeInit");
        }
        // The second player's sync lists both players, so each sees the other.
        Assert.Equal(2, players[1].Await("playersSync").GetSFSArray("playersList").Count);
        return players;
    }

    private static ISFSObject Obj(params object[] keysAndValues)
    {
        var data = new SFSObject();
        // Values must follow their keys in pairs; an int or float goes in as such, and anything
        // else is cast to string.
        for (int i = 0; i < keysAndValues.Length; i += 2)
        {
            var key = (string)keysAndValues[i];
            if (keysAndValues[i + 1] is int number) data.PutInt(key, number);
            else if (keysAndValues[i + 1] is float real) data.PutFloat(key, real);
            else data.PutUtfString(key, (string)keysAndValues[i + 1]);
        }
        return data;
    }

    [Fact]
    public void ChatBroadcastReachesTheOtherUserWithSenderIdAndSequence()
    {
        Player[] players = TwoInBattle();
        // A room-level message from Alice; the server adds her id before passing it on.
        players[0].Sfs.Send(new ExtensionRequest("publicMessage", Obj("sequence", "s1", "nick", "alice", "message", "hi", "modelId", "soft_appearence_default"), players[0].Room));
        ISFSObject message = players[1].Await("publicMessage");
        Assert.Equal(players[0].Id, message.GetInt("id"));
        Assert.Equal("hi", message.GetUtfString("message"));
        Assert.Equal("s1", message.GetUtfString("sequence"));
    }

    [Fact]
    public void HpChangeToZeroGivesPlayerDeadToBothAndLaterRespawnsTheTarget()
    {
        Player[] players = TwoInBattle();
        // One change of -150 on Bob: both players get the hpChange and then a playerDead naming
        // shooter and target.
        players[0].Sfs.Send(new ExtensionRequest("hpChange", Obj("targetId", players[1].Id, "amount", -150f), players[0].Room));
        foreach (Player player in players)
        {
            Assert.Equal(-150f, player.Await("hpChange").GetFloat("amount"));
            ISFSObject dead = player.Await("playerDead");
            Assert.Equal(players[0].Id, dead.GetInt("id"));
            Assert.Equal(players[1].Id, dead.GetInt("targetId"));
            Assert.Equal("bob", dead.GetSFSObject("targetPublicInfo").GetUtfString("nick"));
        }
        // The respawn comes after RespawnDelay, allowed 2 s extra, with full health and Bob's one
        // death.
        ISFSObject respawned = players[0].Await("playerRespawn", GameServer.RespawnDelay + 2).GetSFSObject("player");
        Assert.Equal(players[1].Id, respawned.GetInt("id"));
        Assert.Equal(GameServer.MaxHealth, respawned.GetFloat("health"));
        Assert.Equal(1, respawned.GetInt("deaths"));
        // The kill is counted in Alice's statistics.
        ISFSObject info = players[0].Ask("getUserPublicInfo", Obj("targetId", players[0].Id)).GetSFSObject("publicInfo");
        Assert.Equal(1, info.GetSFSObject("statistics").GetInt("kills"));
    }

    [Fact]
    public void WeaponTakeGivesWeaponDeleteAndWeaponChangeOnce()
    {
        Player[] players = TwoInBattle();
        players[0].Sfs.Send(new ExtensionRequest("weaponTake", Obj("spawnPointId", 5), players[0].Room));
        // Bob is told the weapon left spawn point 5 and that Alice now holds it.
        Assert.Equal(5, players[1].Await("weaponDelete").GetInt("spawnPointId"));
        ISFSObject change = players[1].Await("weaponChange");
        Assert.Equal(players[0].Id, change.GetInt("id"));
        Assert.Equal(5, change.GetSFSObject("weapon").GetInt("spawnPointId"));
        players[1].Sfs.Send(new ExtensionRequest("weaponTake", Obj("spawnPointId", 5), players[1].Room));
        // The getServerVersion round trip follows Bob's second take of the same point; no
        // weaponChange by then shows the point gave out its weapon once.
        players[1].Ask("getServerVersion", new SFSObject());
        Assert.DoesNotContain(players[1].Received, message => message.Key == "weaponChange");
    }

    [Fact]
    public void SoftPurchaseDebitsTheServersPriceAndFailsWithoutEnoughGold()
    {
        Player player = NewPlayer("carol");
        // The client claims a price of 1, but the server charges its own 510.
        ISFSObject bought = player.Ask("confirmSoftProduct", Obj("productId", "soft_magic_earth_02", "productAmount", 1, "productPrice", 1));
        Assert.True(bought.GetBool("status"));
        Assert.Equal(510, bought.GetInt("productPrice"));
        // A second identical request is refused.
        Assert.False(player.Ask("confirmSoftProduct", Obj("productId", "soft_magic_earth_02", "productAmount", 1, "productPrice", 1)).GetBool("status"));
        ISFSObject info = player.Ask("getUserPublicInfo", Obj("targetId", player.Id)).GetSFSObject("publicInfo");
        // The gold shows one debit of 510 from the starting gold, and the bag holds one earth
        // level-02 item.
        Assert.Equal(GameServer.StartGold - 510, info.GetInt("gold"));
        ISFSArray bag = info.GetSFSArray("bag");
        Assert.Contains(Enumerable.Range(0, bag.Count), i => bag.GetSFSObject(i).GetUtfString("itemId") == "soft_magic_earth_02" && bag.GetSFSObject(i).GetInt("itemAmount") == 1);
    }

    [Fact]
    public void BuddyRequestThenAcceptMakesBothBuddies()
    {
        Player alice = NewPlayer("alice"), bob = NewPlayer("bob");
        // Alice asks for Bob by his id and gives the nick Al.
        alice.Ask("buddyRequest", Obj("acceptorId", bob.Id, "requestorNick", "Al"));
        ISFSArray invite = bob.Ask("getUserPublicInfo", Obj("targetId", bob.Id)).GetSFSObject("publicInfo").GetSFSArray("buddyRequest");
        // Bob's public info lists the pending request as Alice's login followed by the nick she
        // gave.
        Assert.Equal(new[] { "alice", "Al" }, new[] { invite.GetUtfString(0), invite.GetUtfString(1) });
        // Bob accepts with no arguments, and Alice receives a new buddy list.
        bob.Ask("buddyAccept", new SFSObject());
        alice.Await(SFSEvent.BUDDY_LIST_INIT);
        Assert.Equal("bob", alice.Sfs.BuddyManager.BuddyList.Single().Name);
        Assert.Equal("alice", bob.Sfs.BuddyManager.BuddyList.Single().Name);
        invite = bob.Ask("getUserPublicInfo", Obj("targetId", bob.Id)).GetSFSObject("publicInfo").GetSFSArray("buddyRequest");
        // The answered request is replaced by an entry whose first value is the string empty.
        Assert.Equal("empty", invite.GetUtfString(0));
    }
}
