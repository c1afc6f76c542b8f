/*
 * Drives the buddy and matchmaking flows end to end, with player A as the real game and player B
 * as a separate client (Peer) that signs up, logs in and sends lobby commands or buddy messages
 * directly. Nothing moves unless engine frames are stepped, either through GameDriver's Type,
 * WaitFor and WaitUntil or through Pump, so network replies and events are handled on the test
 * thread. Assertions read three sources: the printed screen text (Shown), the game's own models
 * through EntryPoint, and the server's account and session state. Two tests skip the game and
 * check SimpleRoomFinder and SimpleRoomResolver directly against a client's room list and
 * generated names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using StandInServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The buddy and matchmaking jobs. Player A is the game (GameDriver); player B is a bare SmartFox
/// client on the same in-process server that sends the game's own commands.
/// </summary>
public class BuddyJobTests
{
    /// <summary>A player without the game: signs up, logs in, and collects its events.</summary>
    private sealed class Peer
    {
        private readonly GameServer _server;
        /// <summary>
        /// Holds the events that Sfs raised during ProcessEvents, in arrival order. Await removes
        /// each event it returns, so a second Await of the same type waits for a new event.
        /// </summary>
        private readonly List<BaseEvent> _events = new List<BaseEvent>();
        public readonly SmartFox Sfs = new SmartFox();
        public readonly string Login;

        public Peer(GameServer server, string login)
        {
            _server = server;
            Login = login;
            // Only these five event types are recorded. An Await for any other type never matches
            // and ends in Pump's timeout.
            foreach (var type in new[] { SFSEvent.CONNECTION, SFSEvent.LOGIN, SFSEvent.EXTENSION_RESPONSE, SFSEvent.ROOM_JOIN, SFSEvent.BUDDY_MESSAGE })
            {
                Sfs.AddEventListener(type, _events.Add);
            }
            // Sign-up goes through the registration zone under the placeholder credentials. Its
            // reply is awaited before the second LogIn, so the account already exists when the
            // game zone checks the password.
            LogIn(GameServer.RegistrationZone, GameServer.PlaceholderLogin, GameServer.PlaceholderPassword);
            var signUp = new SFSObject();
            signUp.PutUtfString("userName", login);
            signUp.PutUtfString("password", "pw");
            Sfs.Send(new ExtensionRequest(GameServer.SignUpCommand, signUp, null));
            Await(SFSEvent.EXTENSION_RESPONSE);
            LogIn(GameServer.GameZone, login, "pw");
            // This request is not awaited here. Message later pumps until the buddy appears online
            // in BuddyManager's list.
            Sfs.Send(new InitBuddyListRequest());
        }

        /// <summary>
        /// Read from the server on every call. This is the account id that the game's invite form
        /// takes as a buddy code.
        /// </summary>
        public int Id { get { return _server.FindAccountByLogin(Login).Id; } }

        /// <summary>
        /// Waits for CONNECTION before sending the login, and for LOGIN before returning, so
        /// callers can send right away.
        /// </summary>
        private void LogIn(string zone, string login, string password)
        {
            Sfs.Connect("localhost", _server.Port);
            Await(SFSEvent.CONNECTION);
            Sfs.Send(new LoginRequest(login, password, zone));
            Await(SFSEvent.LOGIN);
        }

        /// <summary>Runs frames until this client raised the event, and takes it.</summary>
        public Dictionary<string, object> Await(string type)
        {
            BaseEvent found = null;
            // Each frame steps the game side too, and ProcessEvents dispatches this client's
            // queued events into _events. The first event of the type, in arrival order, is taken.
            // Pump fails the test after 10 s, so found is set when the next line runs.
            Pump(() => { Sfs.ProcessEvents(); return (found = _events.Find(e => e.Type == type)) != null; }, type);
            _events.Remove(found);
            return found.Params;
        }

        /// <summary>Sends a lobby command to the zone and returns the reply.</summary>
        public ISFSObject Send(NetworkCommandBase command)
        {
            Sfs.Send(new ExtensionRequest(command.CommandName, command.ToSFS(), null));
            // Takes the first pending EXTENSION_RESPONSE whatever command it answers, so commands
            // must be sent and awaited one at a time. The payload sits under the params key.
            return (ISFSObject)Await(SFSEvent.EXTENSION_RESPONSE)["params"];
        }

        /// <summary>Creates and joins a battle room as the game does.</summary>
        public void CreateRoom(string name, int maxUsers = GameConstants.Connection_RoomMemberCount)
        {
            // Uses the game's room group, size and room extension, so the game's matchmaking finds
            // and joins this room as if it had made it. maxUsers lets a test build a full room.
            var settings = new RoomSettings(name) { GroupId = GameConstants.Connection_RoomGroupId, MaxUsers = maxUsers,
                Extension = new RoomExtension(GameConstants.Connection_ExtensionId, GameConstants.Connection_ExtensionClass) };
            // The true flag joins the creator to the new room, which is why ROOM_JOIN is awaited.
            Sfs.Send(new CreateRoomRequest(settings, true));
            Await(SFSEvent.ROOM_JOIN);
        }

        public void Message(string text, string buddyLogin)
        {
            // BuddyMessageRequest takes the target as a Buddy object, so this pumps until the
            // buddy is listed and online before looking it up.
            Pump(() => { Sfs.ProcessEvents(); return Sfs.BuddyManager.BuddyList.Any(b => b.Name == buddyLogin && b.IsOnline); }, "buddy " + buddyLogin);
            Sfs.Send(new BuddyMessageRequest(text, Sfs.BuddyManager.BuddyList.Find(b => b.Name == buddyLogin)));
        }

        /// <summary>
        /// Null when the server has this account in no room.
        /// </summary>
        public string RoomName { get { return _server.FindSession(_server.FindAccountByLogin(Login)).Room?.Name; } }
    }

    /// <summary>Runs frames at real pace until the condition holds (10 s at most).</summary>
    private static void Pump(Func<bool> done, string what)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            // The condition is checked before each frame, so a condition that already holds costs
            // no frame. At about 33 ms per loop (roughly 30 frames a second), the 10 s cap allows
            // about 300 frames.
            Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out waiting for " + what);
            Engine.Step();
            Thread.Sleep(1000 / 30);
        }
    }

    private static int MyId { get { return EntryPoint.Instance.UserModel.Id; } }

    private static string MyLogin { get { return EntryPoint.Instance.UserModel.GetValue<string>(BTOUserModel.Route_UserLogin); } }

    /// <summary>The room that the server has A in.</summary>
    private static string MyRoom(GameDriver game)
    {
        // Reads the server's session for A's account id, so the result is the room the server
        // actually placed A in.
        return game.Server.FindSession(game.Server.FindAccount(MyId)).Room?.Name;
    }

    /// <summary>What the screen shows now.</summary>
    private static string Shown(GameDriver game)
    {
        // Cuts the output at the last screen marker, so assertions see only the latest screen and
        // not rows printed on earlier refreshes.
        return game.Output.Substring(game.Output.LastIndexOf("-- screen --", StringComparison.Ordinal));
    }

    /// <summary>A as a guest in the buddies window, once its first refresh has finished.</summary>
    private static void ToBuddiesWindow(GameDriver game)
    {
        game.ToMenuAsGuest();
        game.Type("click _battleButton");
        game.WaitFor("ChooseBattleWindow:");
        game.Type("click _inviteButton");
        game.WaitFor("[_updateButton]");
    }

    private static void Refresh(GameDriver game)
    {
        game.Type("click _updateButton");
        // WaitFor searches only the text printed after the typed click. So this waits for the
        // update button printed by this refresh, not the earlier one.
        game.WaitFor("[_updateButton]");
    }

    private static void Invite(GameDriver game, string code)
    {
        // Opens the form, types the code and submits. Nothing is awaited, so each caller waits for
        // the effect it checks.
        game.Type("click _openInviteButton", "type _inviteField " + code, "click _inviteButton");
    }

    /// <summary>A invites the peer by id; the peer accepts.</summary>
    private static void BecomeBuddies(GameDriver game, Peer peer)
    {
        Invite(game, peer.Id.ToString());
        // Gives the invite 0.3 s of frames to reach the server before the peer accepts it.
        game.Type("wait 0.3");
        peer.Send(new Lobby_BuddyAcceptCommand(peer.Id));
    }

    private static void Fight(GameDriver game, int mapId)
    {
        // Each click on _right moves the map choice one step from the first map. For example,
        // Fight(game, 1) ends in a room whose name ends in |1.
        for (int i = 0; i < mapId; i++) game.Type("click _right");
        game.Type("click _fightButton");
        game.WaitFor("BattleWindow:");
    }

    [Fact]
    public void BuddiesWindowShowsTheOwnIdThenBuddiesWithOnlineStateAndAPendingInvite()
    {
        using (var game = new GameDriver())
        {
            ToBuddiesWindow(game);
            // The own id is formatted into the localized template and printed in quotes, as the
            // driver prints labels.
            Assert.Contains("\"" + string.Format(GameDriver.Text("window.buddies.your_id"), MyId) + "\"", game.Output);
            // Bob becomes a buddy, while Carol only sends a request. After a refresh, Carol is a
            // pending row with accept and reject buttons and Bob is an online buddy row.
            Peer bob = new Peer(game.Server, "bob"), carol = new Peer(game.Server, "carol");
            BecomeBuddies(game, bob);
            carol.Send(new Lobby_BuddyRequestCommand(carol.Id, MyId, "Carol"));
            Refresh(game);
            Assert.Contains("\"Carol\" [_positiveButton] [_negativeButton]", Shown(game));
            Assert.Contains("\"bob\" _fightWithToggle=off _onlineToggle=on", Shown(game));

            bob.Sfs.Disconnect();
            // Waits until the game's own buddy list sees Bob offline. Only then can the refresh be
            // expected to print the off toggle.
            game.WaitUntil(() => !EntryPoint.Instance.NetworkFacade.BuddyList.Single().IsOnline, "bob offline");
            Refresh(game);
            Assert.Contains("\"bob\" _fightWithToggle=off _onlineToggle=off", Shown(game));
        }
    }

    [Fact]
    public void InviteByIdClosesTheFormAndShowsOnTheOtherPlayersNextRefresh()
    {
        using (var game = new GameDriver())
        {
            ToBuddiesWindow(game);
            var bob = new Peer(game.Server, "bob");
            Invite(game, bob.Id.ToString());
            // The form counts as closed once the latest screen no longer prints the invite field.
            game.WaitUntil(() => !Shown(game).Contains("_inviteField"), "the form closes");

            bob.Send(new Lobby_FlushPendingAcceptsCommand(bob.Id));
            // Bob reads his own public info. The pending invite is stored there, with A's login as
            // both login and nick.
            var info = new Lobby_GetUserPublicInfoEvent(bob.Send(new Lobby_GetUserPublicInfoCommand(bob.Id, bob.Id)));
            Assert.True(info.HasInvite);
            Assert.Equal((MyLogin, MyLogin), (info.InviteLogin, info.InviteNick));
        }
    }

    [Fact]
    public void BuddyCodeThatIsNoNumberTheOwnIdOrABuddysIdShowsTheErrorDialogAndSendsNothing()
    {
        using (var game = new GameDriver())
        {
            ToBuddiesWindow(game);
            var bob = new Peer(game.Server, "bob");
            BecomeBuddies(game, bob);
            game.WaitUntil(() => EntryPoint.Instance.NetworkFacade.BuddyList.Count == 1, "bob in the buddy list");
            // Four codes to refuse: text that is not a number, an empty field, A's own id, and
            // Bob's id (already a buddy). Each round waits for the error text, closes the dialog
            // and waits for the field to print empty, so the next code starts from a clear form.
            foreach (var code in new[] { "abc", "", MyId.ToString(), bob.Id.ToString() })
            {
                Invite(game, code);
                game.WaitFor(GameDriver.Text("window.required_field_empty_message"));
                game.Type("click _acceptButton");
                game.WaitFor("_inviteField=\"\"");
            }
            // After a short wait, the first buddyRequest entry of both accounts still reads
            // "empty" on the server, which shows no request left the game.
            game.Type("wait 0.3");
            Assert.All(new[] { MyId, bob.Id }, id =>
                Assert.Equal("empty", game.Server.FindAccount(id).PublicInfo.GetSFSArray("buddyRequest").GetUtfString(0)));
        }
    }

    [Fact]
    public void AcceptMakesBothBuddiesRejectDropsTheInviteAndAReusedRowAnswersOnce()
    {
        using (var game = new GameDriver())
        {
            ToBuddiesWindow(game);
            Peer bob = new Peer(game.Server, "bob"), carol = new Peer(game.Server, "carol");
            var answers = new List<string>();
            // Records every accept and reject reply the game receives, in order.
            EntryPoint.Instance.NetworkFacade.BindResponse(Lobby_BuddyAcceptCommand.CMD, data => answers.Add("accept"));
            EntryPoint.Instance.NetworkFacade.BindResponse(Lobby_BuddyRejectCommand.CMD, data => answers.Add("reject"));

            bob.Send(new Lobby_BuddyRequestCommand(bob.Id, MyId, "Bob"));
            // Refreshing twice makes the window show the same invite again after a rebuild. The
            // final check expects exactly one accept and one reject, so a reused row must not
            // answer twice.
            Refresh(game);
            Refresh(game);
            game.Type("click _positiveButton");
            game.WaitUntil(() => !Shown(game).Contains("\"Bob\""), "the invite row is gone");
            Refresh(game);
            Assert.Contains("\"bob\" _fightWithToggle=off _onlineToggle=on", Shown(game));
            // Acceptance is mutual: the server also lists A's login among bob's buddies.
            Assert.Contains(MyLogin, game.Server.FindAccountByLogin("bob").Buddies);

            carol.Send(new Lobby_BuddyRequestCommand(carol.Id, MyId, "Carol"));
            Refresh(game);
            Refresh(game);
            game.Type("click _negativeButton");
            Refresh(game);
            Assert.DoesNotContain("Carol", Shown(game));
            Assert.Equal(new[] { "accept", "reject" }, answers);
        }
    }

    [Fact]
    public void FightCreatesARoomForTheMapWhenNoneIsOpenAndJoinsTheOpenOneOtherwise()
    {
        using (var game = new GameDriver())
        {
            game.ToMenuAsGuest();
            var bob = new Peer(game.Server, "bob");
            // Bob's open room is for map 1. Choosing map 0 therefore finds no room, and A creates
            // one named with five hex characters and |0.
            bob.CreateRoom("abcde|1");
            game.Type("click _battleButton");
            Fight(game, 0);
            Assert.Matches(@"^[0-9a-f]{5}\|0$", MyRoom(game));

            // Restarts the game as a second launch against the same server, where Bob's room is
            // still open. Choosing map 1 now joins that room, which then holds two users.
            game.Start();
            game.WaitFor("GameMenuWindow:");
            game.Type("click _battleButton");
            Fight(game, 1);
            Assert.Equal("abcde|1", MyRoom(game));
            Assert.Equal(2, game.Server.FindSession(game.Server.FindAccountByLogin("bob")).Room.Users.Count);
        }
    }

    [Fact]
    public void RoomFinderTakesOnlyARoomOfTheMapWithASeatAndNoMonsterMode()
    {
        // Runs a bare server with no game. The finally block stops it even when an assertion
        // fails.
        var server = new GameServer(0);
        server.Start();
        try
        {
            // Builds the cases for the finder: full fills a one-seat map 1 room, monster opens a
            // map 1 room and then has its hasMonsterModeStarted variable set, other opens a map 2
            // room, and open only watches.
            var peers = new[] { "full", "monster", "other", "open" }.Select(login => new Peer(server, login)).ToArray();
            peers[0].CreateRoom("aaaaa|1", 1);
            peers[1].CreateRoom("bbbbb|1");
            server.SetRoomVariable(server.FindSession(server.FindAccountByLogin("monster")).Room, "hasMonsterModeStarted", true);
            peers[2].CreateRoom("ccccc|2");
            var rooms = peers[3].Sfs.RoomList;
            // rooms is open's live room list. Pumping until it holds three rooms and the second
            // room's variable has arrived ensures the finder sees the server's state.
            Pump(() => { peers[3].Sfs.ProcessEvents(); return rooms.Count == 3 && rooms[1].GetVariable("hasMonsterModeStarted") != null; }, "rooms");

            var finder = new SimpleRoomFinder(new SimpleRoomResolver());
            // For map 1, the full room and the monster-mode room are both passed over, so the
            // finder returns the empty result. For map 2, the one open room is returned.
            Assert.Equal("", finder.FindRoom(rooms, "1"));
            Assert.Equal("ccccc|2", finder.FindRoom(rooms, "2"));
            // Once open creates a map 1 room of the default size, the finder picks that room.
            peers[3].CreateRoom("ddddd|1");
            Assert.Equal("ddddd|1", finder.FindRoom(rooms, "1"));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void RoomResolverMakesARandomFiveCharacterNamePerMapAndReadsTheMapBack()
    {
        var resolver = new SimpleRoomResolver();
        // For example, SeekToFull("2") gives five hex characters, a bar and 2. Two calls for the
        // same map give different names, and FullToSeek reads 2 back from after the bar. A name
        // with no bar throws IndexOutOfRangeException.
        string name = resolver.SeekToFull("2");
        Assert.Matches(@"^[0-9a-f]{5}\|2$", name);
        Assert.NotEqual(name, resolver.SeekToFull("2"));
        Assert.Equal("2", resolver.FullToSeek(name));
        Assert.Throws<IndexOutOfRangeException>(() => resolver.FullToSeek("lobby"));
    }

    [Fact]
    public void FightWithAMarkedBuddySendsTheRoomNameThatTheBuddyJoins()
    {
        using (var game = new GameDriver())
        {
            ToBuddiesWindow(game);
            var bob = new Peer(game.Server, "bob");
            BecomeBuddies(game, bob);
            Refresh(game);
            // Marks Bob as the buddy to fight with, goes back to the battle chooser, and fights on
            // map 3 (three clicks right).
            game.Type("toggle _fightWithToggle on", "click _backButton");
            game.WaitFor("ChooseBattleWindow:");
            Fight(game, 3);

            // Bob receives a buddy message whose text is A's room name and whose sender is A.
            // Joining that name puts Bob in A's room.
            var message = bob.Await(SFSEvent.BUDDY_MESSAGE);
            Assert.Equal((MyRoom(game), MyLogin), ((string)message["message"], ((Buddy)message["buddy"]).Name));
            bob.Sfs.Send(new JoinRoomRequest((string)message["message"]));
            bob.Await(SFSEvent.ROOM_JOIN);
            Assert.Equal(MyRoom(game), bob.RoomName);
        }
    }

    [Fact]
    public void BuddyInviteInTheLobbyAsksWithTheNickAndJoinsTheLatestRoomButIsDroppedInBattle()
    {
        using (var game = new GameDriver())
        {
            ToBuddiesWindow(game);
            var bob = new Peer(game.Server, "bob");
            BecomeBuddies(game, bob);
            // Bob sends two invites: the first names a room that was never created, the second
            // names his own room. A is asked with Bob's name and, on accepting, lands in the later
            // room, in the BattleTwo scene.
            bob.CreateRoom("bbbbb|2");
            bob.Message("zzzzz|1", MyLogin);
            bob.Message("bbbbb|2", MyLogin);
            game.WaitFor(string.Format(GameDriver.Text("window.buddies.join_battle_message"), "bob"));
            // The wait lets the second message arrive before the dialog is accepted.
            game.Type("wait 0.3", "click _acceptButton");
            game.WaitFor("BattleWindow:");
            Assert.Equal("bbbbb|2", MyRoom(game));
            Assert.Equal(GameSceneType.BattleTwo, EntryPoint.Instance.GameSceneManager.CurrentSceneType);

            // While A is in battle, a new invite must not raise the join dialog. The check gives
            // it a second of frames and then looks only at output after the last BattleWindow
            // marker.
            bob.Message("bbbbb|2", MyLogin);
            game.Type("wait 1");
            Assert.DoesNotContain(GameDriver.Text("window.buddies.join_battle_title"), game.Output.Substring(game.Output.LastIndexOf("BattleWindow:", StringComparison.Ordinal)));
        }
    }

    [Fact]
    public void FailedMatchRetriesThenShowsTheCreationErrorAndReturnsToTheLobby()
    {
        using (var game = new GameDriver())
        {
            game.ToMenuAsGuest();
            var bob = new Peer(game.Server, "bob");
            // Fills the zone with MaxRooms one-seat rooms in another group, so every room the game
            // tries to create is refused.
            for (int i = 0; i < GameServer.MaxRooms; i++)
            {
                bob.Sfs.Send(new CreateRoomRequest(new RoomSettings("room" + i) { GroupId = "other", MaxUsers = 1 }, false));
            }
            Pump(() => { bob.Sfs.ProcessEvents(); return bob.Sfs.RoomList.Count == GameServer.MaxRooms; }, "a full zone");
            int refusals = 0;
            // Counts each ROOM_CREATION_ERROR raised on the game's own SmartFox client.
            EntryPoint.Instance.NetworkFacade.SFS.AddEventListener(SFSEvent.ROOM_CREATION_ERROR, evt => refusals++);

            // Time.time is the engine clock, advanced by frames. With n retries the game tries n+1
            // times and spends at least n retry delays; for example, 2 retries mean 3 refusals.
            float start = Time.time;
            game.Type("click _battleButton", "click _fightButton");
            // The timeout is raised to 15 s because the retries themselves take time.
            game.WaitFor(GameDriver.Text("window.confirmation.battle_creation_error"), 15);
            Assert.Equal(GameConstants.MatchMakingRetryCount + 1, refusals);
            Assert.True(Time.time - start >= GameConstants.MatchMakingRetryCount * GameConstants.MatchMakingRetryTime);
            // Accepting the error dialog brings A back to the game menu in the Lobby scene.
            game.Type("click _acceptButton");
            game.WaitFor("GameMenuWindow:");
            Assert.Equal(GameSceneType.Lobby, EntryPoint.Instance.GameSceneManager.CurrentSceneType);
        }
    }
}
