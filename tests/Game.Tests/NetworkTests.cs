/*
 * Exercises NetworkCore and NetworkFacade against a GameServer that each test starts in the
 * constructor on port 0, reading the chosen port back from Port. PumpUntil drives the clients by
 * calling Update on every core and facade until a condition holds. Await builds on it to turn a
 * promise into a value or a rejection. SignUp registers through the registration zone and
 * disconnects; LogIn then connects to GameZone with that account. Every created core and facade is
 * listed so Dispose can close it before stopping the server.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RSG;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using StandInServer;
using Xunit;

/// <summary>NetworkCore on the SmartFox replacement against the stand-in server, started on a free loopback port.</summary>
public class NetworkTests : IDisposable
{
    private readonly GameServer _server = new GameServer(0);
    /// <summary>
    /// Every core, including one whose connection failed, is kept here so Dispose can close it.
    /// </summary>
    private readonly List<NetworkCore> _cores = new List<NetworkCore>();
    private readonly List<NetworkFacade> _facades = new List<NetworkFacade>();

    public NetworkTests()
    {
        _server.Start();
    }

    public void Dispose()
    {
        _cores.ForEach(core => core.Dispose());
        _facades.ForEach(facade => facade.Deinit());
        _server.Stop();
    }

    private NetworkCore NewCore(int port)
    {
        var core = new NetworkCore("localhost", port, "GameExtension", "GameExtension.Main", "battles", 4, new List<string>());
        _cores.Add(core);
        return core;
    }

    /// <summary>Pumps every core's events until the condition holds (5 s at most).</summary>
    private void PumpUntil(Func<bool> condition)
    {
        // The deadline is checked only while the condition is false, so a condition that is
        // already true returns without pumping.
        DateTime end = DateTime.UtcNow.AddSeconds(5);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            _cores.ForEach(core => core.Update());
            _facades.ForEach(facade => facade.Update());
            Thread.Sleep(5);
        }
    }

    /// <summary>The rejection of the promise, or null once it resolved.</summary>
    private Exception Await(IPromise promise)
    {
        // The rejection handler records the exception instead of throwing, so a failed call can be
        // asserted on; a null result means the promise resolved.
        bool settled = false;
        Exception error = null;
        promise.Done(() => settled = true, exception => { error = exception; settled = true; });
        PumpUntil(() => settled);
        return error;
    }

    private T Await<T>(IPromise<T> promise)
    {
        T value = default(T);
        bool settled = false;
        // Unlike the form above, a rejection is not returned: the handler throws it.
        promise.Done(result => { value = result; settled = true; }, exception => throw exception);
        PumpUntil(() => settled);
        return value;
    }

    private void SignUp(string login, string password)
    {
        NetworkCore core = NewCore(_server.Port);
        // The registration zone is entered with the fixed EmptyLogin pair before SignUp is sent;
        // the closing disconnect is awaited, but its outcome is not checked.
        Assert.Null(Await(core.Connect("RegistrationZone")));
        Assert.Null(Await(core.Login("EmptyLogin", "EmptyPassword")));
        Assert.Null(Await(core.SignUp(login, password)));
        Await(core.Disconnect());
    }

    private NetworkCore LogIn(string login, string password)
    {
        NetworkCore core = NewCore(_server.Port);
        Assert.Null(Await(core.Connect("GameZone")));
        Assert.Null(Await(core.Login(login, password)));
        return core;
    }

    private NetworkFacade NewFacade()
    {
        var facade = new NetworkFacade();
        // The same settings NewCore uses, plus both zone names, so the facade can connect to
        // either zone for Login and Register.
        facade.Init(new NetworkParams("localhost", _server.Port, "GameExtension", "GameExtension.Main", "battles",
            "GameZone", "RegistrationZone", 4, new List<string>()));
        _facades.Add(facade);
        return facade;
    }

    [Fact]
    public void FacadeRegistersThenLogsInWithUserDataAndRefusesAWrongPassword()
    {
        NetworkFacade facade = NewFacade();
        // Register and Login run on one facade, which afterwards holds the user data from the
        // login.
        Assert.Null(Await(facade.Register("alice", "secret")));
        Assert.Null(Await(facade.Login("alice", "secret")));

        // The id is the server's account id, and the credentials just used are echoed back.
        Assert.Equal(_server.FindAccountByLogin("alice").Id, facade.UserData.GetInt("id"));
        Assert.Equal(("alice", "secret"), (facade.UserData.GetUtfString("login"), facade.UserData.GetUtfString("password")));
        Assert.NotNull(facade.UserData.GetSFSObject("publicInfo"));
        // Each failing call gets a fresh facade, and the rejection's message carries the server's
        // reason.
        Assert.Equal("Wrong password", Await(NewFacade().Login("alice", "wrong")).Message);
        Assert.Contains("taken", Await(NewFacade().Register("alice", "other")).Message);
    }

    [Fact]
    public void FastLoopCommandIsDispatchedLocallyOnceAndItsEchoIsDropped()
    {
        NetworkFacade alice = NewFacade(), bob = NewFacade();
        Await(alice.Register("alice", "secret"));
        Await(bob.Register("bob", "secret"));
        Await(alice.Login("alice", "secret"));
        Await(bob.Login("bob", "secret"));
        // Both users are in the same room, so a public message from either reaches the other.
        Await(alice.CreateRoom("abcde|1"));
        Await(bob.JoinRoom("abcde|1"));
        var aliceSaw = new List<string>();
        var bobSaw = new List<string>();
        alice.BindResponse(Battle_UserPublicMessageCommand.CMD, data => aliceSaw.Add(data.GetUtfString("message")));
        bob.BindResponse(Battle_UserPublicMessageCommand.CMD, data => bobSaw.Add(data.GetUtfString("message")));

        alice.SendCommand(new Battle_UserPublicMessageCommand(1, "soft_appearence_default", "alice", "hi"));
        // Alice sees her own message without any pumping, so SendCommand dispatches it locally.
        Assert.Equal(new[] { "hi" }, aliceSaw);
        PumpUntil(() => bobSaw.Count == 1);
        bob.SendCommand(new Battle_UserPublicMessageCommand(2, "soft_appearence_default", "bob", "yo"));
        // Pumping until Bob's reply arrives also gives the server's echo of hi time to come back;
        // aliceSaw holding exactly hi then yo shows that the echo was dropped.
        PumpUntil(() => aliceSaw.Count == 2);

        Assert.Equal(new[] { "hi", "yo" }, aliceSaw);
    }

    [Fact]
    public void ConnectionFailureCarriesConnectionError()
    {
        // Binding to port 0 reserves a free port, and stopping the listener leaves a port that
        // refuses connections.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        Exception error = Await(NewCore(closedPort).Connect("GameZone"));

        // The failure is marked by a connectionError key in the exception's Data.
        Assert.True(error.Data.Contains("connectionError"));
    }

    [Fact]
    public void RequestedDisconnectRaisesNoConnectionLostButAServerStopDoes()
    {
        SignUp("alice", "secret");
        SignUp("bob", "secret");
        NetworkCore alice = LogIn("alice", "secret");
        NetworkCore bob = LogIn("bob", "secret");
        var lost = new List<string>();
        alice.ConnectionLost += reason => lost.Add("alice");
        bob.ConnectionLost += reason => lost.Add("bob");

        // Alice disconnects on request before the server stops, so only Bob loses his connection
        // unexpectedly.
        Await(alice.Disconnect());
        _server.Stop();
        PumpUntil(() => lost.Count > 0);
        // After the first report, a short sleep and one more Update give a late report from Alice
        // time to show up.
        Thread.Sleep(100);
        _cores.ForEach(core => core.Update());

        Assert.Equal(new[] { "bob" }, lost);
    }

    [Fact]
    public void CreatedRoomIsListedForOthersWhoCanJoinAndSeeTheExit()
    {
        SignUp("alice", "secret");
        SignUp("bob", "secret");
        NetworkCore alice = LogIn("alice", "secret");
        NetworkCore bob = LogIn("bob", "secret");
        User exited = null;
        alice.UserExitRoom += (user, room) => exited = user;

        Room created = Await(alice.CreateRoom("abcde|1", true));
        // Bob waits until the room is in his own room list before joining it by name.
        PumpUntil(() => bob.Rooms.Count == 1);
        Room joined = Await(bob.JoinRoom("abcde|1"));
        // The creator's Room object follows the changes: a count of 2 after Bob joins and 1 after
        // he leaves.
        PumpUntil(() => created.UserCount == 2);
        Await(bob.LeaveRoom("abcde|1"));
        PumpUntil(() => exited != null);

        // MaxUsers 4 comes from the room size NewCore passes.
        Assert.Equal(("abcde|1", 4), (created.Name, created.MaxUsers));
        Assert.Equal("abcde|1", joined.Name);
        // The leaving user is identified by the id inside its data variable, which must be Bob's
        // account id.
        Assert.Equal(_server.FindAccountByLogin("bob").Id, ((ISFSObject)exited.GetVariable("data").Value).GetInt("id"));
        Assert.Equal(1, created.UserCount);
    }

    [Fact]
    public void BuddyMessageReachesTheOnlineBuddy()
    {
        SignUp("alice", "secret");
        SignUp("bob", "secret");
        // Buddies are set on the server accounts before login, so both buddy lists are filled at
        // login.
        _server.FindAccountByLogin("alice").Buddies.Add("bob");
        _server.FindAccountByLogin("bob").Buddies.Add("alice");
        NetworkCore alice = LogIn("alice", "secret");
        NetworkCore bob = LogIn("bob", "secret");
        string received = null;
        Buddy sender = null;
        bob.BuddyMessageReceived += (message, buddy) => { received = message; sender = buddy; };

        // Alice sends only after her list shows Bob online.
        PumpUntil(() => alice.SFS.BuddyManager.BuddyList.Count == 1 && alice.SFS.BuddyManager.BuddyList[0].IsOnline);
        alice.SendBuddyMessage("abcde|1", alice.SFS.BuddyManager.BuddyList);
        PumpUntil(() => received != null);

        Assert.Equal("abcde|1", received);
        Assert.Equal("alice", sender.Name);
        // The sender buddy carries the account id in its $buddyId variable.
        Assert.Equal(_server.FindAccountByLogin("alice").Id, sender.GetVariable("$buddyId").GetIntValue());
    }

    [Fact]
    public void LeaderboardOrdersPositionsAndCountsDownToMonday()
    {
        var leaderboard = new Leaderboard();
        // A fixed Wednesday-noon UTC clock is passed with every request, so the countdown is
        // exact.
        var wednesdayNoon = new DateTime(2025, 1, 1, 12, 0, 0, DateTimeKind.Utc);
        // Each request puts its number into both amount and max: the increment for increment and
        // the row limit for top.
        Func<string, string, string, int, ISFSObject> request = (op, id, name, number) =>
        {
            var data = new SFSObject();
            data.PutUtfString("op", op);
            data.PutUtfString("title", "brawler");
            data.PutUtfString("id", id);
            data.PutUtfString("name", name);
            data.PutUtfString("stat", "kills");
            data.PutInt("amount", number);
            data.PutInt("max", number);
            return leaderboard.Handle(data, wednesdayNoon);
        };
        // Player 1 is named Ann and reaches 2 + 4 = 6, player 2 has 5 and player 3 has 1.
        request("setName", "1", "Ann", 0);
        request("increment", "1", null, 2);
        request("increment", "2", null, 5);
        request("increment", "1", null, 4);
        request("increment", "3", null, 1);

        // Top with max 2 lists Ann and player 2; self for player 3 gives position 2 with score 1,
        // so positions count from 0.
        ISFSObject top = request("top", "1", null, 2);
        ISFSObject self = request("self", "3", null, 0);

        Assert.Equal(2, top.GetSFSArray("players").Count);
        Assert.Equal(("Ann", 6, 0), (top.GetSFSArray("players").GetSFSObject(0).GetUtfString("name"),
            top.GetSFSArray("players").GetSFSObject(0).GetInt("score"), top.GetSFSArray("players").GetSFSObject(0).GetInt("position")));
        Assert.Equal(5, top.GetSFSArray("players").GetSFSObject(1).GetInt("score"));
        Assert.Equal((2, 1), (self.GetInt("position"), self.GetInt("score")));
        // From Wednesday noon to Monday midnight is 4 days and 12 hours, given in seconds.
        Assert.Equal((long)TimeSpan.FromHours(4 * 24 + 12).TotalSeconds, top.GetLong("secondsLeft"));
    }
}
