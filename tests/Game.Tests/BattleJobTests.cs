using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using StandInServer;
using Xunit;

/// <summary>
/// The battle jobs, played through the game as the host builds it against the in-process stand-in
/// server, with a second player who is a bare SmartFox client sending the game's own commands.
/// </summary>
public class BattleJobTests : IDisposable
{
    /// <summary>
    /// The three static server timings are captured when each test instance is built, so that
    /// Dispose can put them back. Without this, a test that changes them, such as the monster-mode
    /// test, would leave its values in place for the later tests.
    /// </summary>
    private readonly (float, float, float) _serverDelays = (GameServer.MonsterModeStartDelay, GameServer.RespawnDelay, GameServer.KeyHoldTime);

    /// <summary>The second player: signed up, logged in and in the game's battle room.</summary>
    private sealed class Rival
    {
        private readonly SmartFox Sfs = new SmartFox();
        /// <summary>
        /// Holds, in arrival order, every extension response and a marker entry for each
        /// connection, login and room join. Await and All remove whatever they return, so each
        /// message is matched at most once.
        /// </summary>
        private readonly List<(string Cmd, ISFSObject Data)> Received = new List<(string, ISFSObject)>();
        /// <summary>
        /// The server's id for this player, read from the "data" user variable after the game-zone
        /// login.
        /// </summary>
        public int Id;
        private Room _room;
        private readonly GameDriver _game;

        /// <summary>
        /// Connects, logs in to the registration zone with the fixed login, submits the sign-up,
        /// then connects again and logs in to the game zone with the new account. Each step waits
        /// for its event before sending the next request.
        /// </summary>
        public Rival(GameDriver game, string login)
        {
            _game = game;
            // An extension response is stored under its command name with its payload. The
            // lifecycle events are stored under their event type with null data, so Await can wait
            // on either kind by a single string.
            Sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => Received.Add(((string)e.Params["cmd"], (ISFSObject)e.Params["params"])));
            // In C#, each foreach iteration has its own variable, so each listener records its own
            // event type.
            foreach (string type in new[] { SFSEvent.CONNECTION, SFSEvent.LOGIN, SFSEvent.ROOM_JOIN })
                Sfs.AddEventListener(type, e => Received.Add((type, null)));
            Sfs.Connect("localhost", GameConstants.PROD_PORT);
            Await(SFSEvent.CONNECTION);
            Sfs.Send(new LoginRequest("EmptyLogin", "EmptyPassword", GameConstants.Connection_RegistrationZoneName));
            Await(SFSEvent.LOGIN);
            var signUp = new SFSObject();
            signUp.PutUtfString("userName", login);
            signUp.PutUtfString("password", "secret");
            Sfs.Send(new ExtensionRequest("$SignUp.Submit", signUp, null));
            Await("$SignUp.Submit");
            Sfs.Connect("localhost", GameConstants.PROD_PORT);
            Await(SFSEvent.CONNECTION);
            Sfs.Send(new LoginRequest(login, "secret", GameConstants.Connection_GameZoneName));
            Await(SFSEvent.LOGIN);
            Id = ((ISFSObject)Sfs.MySelf.GetVariable("data").Value).GetInt("id");
            // The room name comes from the host game's network facade, which must know exactly one
            // room; Single throws otherwise. As a result, the rival joins the local player's
            // battle room.
            var roomName = EntryPoint.Instance.NetworkFacade.Rooms.Single().Name;
            Sfs.Send(new JoinRoomRequest(roomName));
            Await(SFSEvent.ROOM_JOIN);
            // The client's own Room object for that name is the target of every extension request
            // that Send makes.
            _room = Sfs.RoomList.Find(room => room.Name == roomName);
        }

        /// <summary>Steps the game until a message of that name (from that sender, if given) reaches this
        /// player, and takes it.</summary>
        public ISFSObject Await(string cmd, float seconds = 5, int? senderId = null)
        {
            // The index is set inside the wait condition. When the wait ends on a match, it points
            // at the earliest matching message.
            int index = -1;
            // A sender filter reads the "id" field of the payload, so it is only for extension
            // responses; marker entries carry no data.
            Func<(string Cmd, ISFSObject Data), bool> match = m => m.Cmd == cmd && (senderId == null || m.Data.GetInt("id") == senderId);
            // Each poll calls ProcessEvents, which moves the client's queued events into Received
            // while the game is stepped between polls.
            _game.WaitUntil(() => { Sfs.ProcessEvents(); return (index = Received.FindIndex(m => match(m))) >= 0; }, cmd, seconds);
            var data = Received[index].Data;
            // Only the earliest match is removed; later messages of the same kind stay for the
            // next call.
            Received.RemoveAt(index);
            return data;
        }

        /// <summary>Takes every message of that name from that sender received so far.</summary>
        public List<ISFSObject> All(string cmd, int senderId)
        {
            // Pumps events once without waiting, so only messages that have already arrived count.
            // The tests call it after a game "wait" to check an exact count or an absence.
            Sfs.ProcessEvents();
            var found = Received.Where(m => m.Cmd == cmd && m.Data.GetInt("id") == senderId).ToList();
            Received.RemoveAll(found.Contains);
            return found.Select(m => m.Data).ToList();
        }

        public void Send(NetworkCommandBase command)
        {
            // Sends the command's name and serialized payload as an extension request to the room
            // joined in the constructor.
            Sfs.Send(new ExtensionRequest(command.CommandName, command.ToSFS(), _room));
        }

        public void MoveTo(Vector3 position)
        {
            // Reports a new location for this player with identity rotation. The host sees it only
            // through the server.
            Send(new Battle_ChangePlayerLocationCommand(Id, position, Quaternion.identity, 0f));
        }
    }

    public BattleJobTests()
    {
        // Each test gets a one-second respawn. The respawn waits below allow this delay plus two
        // seconds.
        GameServer.RespawnDelay = 1f;
    }

    public void Dispose()
    {
        (GameServer.MonsterModeStartDelay, GameServer.RespawnDelay, GameServer.KeyHoldTime) = _serverDelays;
    }

    /// <summary>
    /// Only valid once the game has logged in.
    /// </summary>
    private static int MyId => EntryPoint.Instance.UserModel.Id;

    /// <summary>Guest, menu, the first map, and in the battle with the second player.</summary>
    private static GameDriver ToBattle(out Rival bob, Action<GameDriver> beforeFight = null)
    {
        // The optional hook runs at the menu, before the fight starts; WithSpell uses it to fill
        // the bag before the battle reads it. The rival is created only after the battle window
        // shows, so the room exists when it joins.
        var game = new GameDriver();
        game.ToMenuAsGuest();
        beforeFight?.Invoke(game);
        game.Type("click _battleButton");
        game.WaitFor("ChooseBattleWindow:");
        game.Type("click _fightButton");
        game.WaitFor("BattleWindow:");
        bob = new Rival(game, "bob");
        // An out parameter cannot be captured by a lambda, so it is copied into a local first.
        var rival = bob;
        game.WaitUntil(() => Unit(rival.Id) != null && Unit(MyId) != null, "both units");
        return game;
    }

    private static UnitModelBase Unit(int id)
    {
        // Reads the private player table of PlayersHandler. Returns null for an id without a unit,
        // for example between a death and the respawn.
        var players = Engine.GetField<Dictionary<int, UnitModelBase>>(UnityEngine.Object.FindObjectOfType<PlayersHandler>(), "_battlePlayers");
        return players.TryGetValue(id, out var unit) ? unit : null;
    }

    /// <summary>The action buttons are hidden by moving them off screen.</summary>
    private static bool Shown(string control)
    {
        var input = UnityEngine.Object.FindObjectOfType<InputController>();
        // The button counts as shown only at an anchored position of exactly zero; any offset
        // counts as hidden.
        return Engine.GetField<ActionController>(input, control).GetComponent<RectTransform>().anchoredPosition == Vector2.zero;
    }

    /// <summary>Holds the joystick toward the point until the condition holds.</summary>
    private static void Walk(GameDriver game, Vector3 target, Func<bool> until, string what)
    {
        // The direction is taken once, flattened onto the ground plane and scaled to 100 pixels.
        // The joystick is not re-aimed during the walk.
        var direction = target - Unit(MyId).transform.position;
        direction = new Vector3(direction.x, 0f, direction.z).normalized * 100f;
        // World x maps to screen x and world z maps to screen y. For example, a target straight
        // along +x gives a drag from (300, 300) to (400, 300). Invariant formatting keeps '.' as
        // the decimal point in any culture.
        game.Type("press _pointerRegistrator 300 300", FormattableString.Invariant($"drag _pointerRegistrator {300 + direction.x} {300 + direction.z}"));
        game.WaitUntil(until, what);
        game.Type("release _pointerRegistrator");
    }

    /// <summary>The second player stands in front of the local one (facing +z after a spawn).</summary>
    private static void StandInFront(GameDriver game, Rival bob, float distance)
    {
        var me = Unit(MyId).transform;
        // The spot is `distance` units along the local unit's forward direction.
        var spot = me.position + me.forward * distance;
        bob.MoveTo(spot);
        // Waits until the host shows the rival within 0.05 of the spot, so later hits are aimed at
        // his real position.
        game.WaitUntil(() => Unit(bob.Id) != null && (Unit(bob.Id).transform.position - spot).magnitude < 0.05f, "bob in place");
    }

    /// <summary>The second player is nearly dead, then one punch kills him.</summary>
    private static void KillBob(GameDriver game, Rival bob)
    {
        StandInFront(game, bob, 1f);
        // The rival sends a change of 5 minus his current health, for himself, so his health lands
        // on 5. For example, 90 becomes 90 - 85 = 5.
        bob.Send(new Battle_ChangePlayerHPCommand(bob.Id, bob.Id, 5f - Unit(bob.Id).Health));
        // Waits for the rival's own change to come back before the punch, so the punch lands on
        // the lowered health.
        bob.Await("hpChange", senderId: bob.Id);
        game.Type("click _actionController");
        // A punch takes 10, as the melee test shows, so health 5 drops below zero and the kill is
        // credited to the local player.
        Assert.Equal(MyId, bob.Await("playerDead").GetInt("id"));
        game.WaitUntil(() => Unit(bob.Id) == null, "bob's death");
    }

    [Fact]
    public void JoystickMovesThePlayerAndTheOtherSeesIt()
    {
        using (var game = ToBattle(out var bob))
        {
            var me = Unit(MyId);
            var start = me.transform.position;
            // Dragging 100 pixels right for one second must carry the unit more than 5 units along
            // +x.
            game.Type("press _pointerRegistrator 300 300", "drag _pointerRegistrator 400 300", "wait 1", "release _pointerRegistrator");
            Assert.True(me.transform.position.x > start.x + 5, "moved right: " + me.transform.position);
            ISFSObject location;
            // Skips location messages from others, and earlier ones from the local player that
            // were sent before it had moved 5 units right.
            do location = bob.Await(Battle_ChangePlayerLocationCommand.CMD); while (location.GetInt("id") != MyId || location.GetSFSArray("position").GetFloat(0) < start.x + 5);
        }
    }

    [Fact]
    public void MeleeLowersHealthForBothAndAKillIsJournaledCountedAndRespawned()
    {
        using (var game = ToBattle(out var bob))
        {
            StandInFront(game, bob, 1f);
            game.Type("click _actionController");
            // One punch takes 10 off the rival.
            Assert.Equal(-10f, bob.Await("hpChange").GetFloat("amount"));
            // The health shown for the rival drops from 100 to 90.
            game.WaitFor("\"bob\" \"90\"");
            game.Type("wait 1");
            KillBob(game, bob);
            var nick = Unit(MyId).Nick;
            // The journal shows the killer's nick, then the victim's.
            game.WaitFor(nick + "\" \"bob");
            Assert.Null(Unit(bob.Id));
            var stats = UnityEngine.Object.FindObjectOfType<StatController>();
            Assert.Equal((1, 1), (stats.GetKills(MyId), stats.GetDeaths(bob.Id)));
            // The respawn message names the spawn point the server chose.
            var respawn = bob.Await("playerRespawn", GameServer.RespawnDelay + 2).GetSFSObject("player");
            game.WaitUntil(() => Unit(bob.Id) != null, "bob respawned");
            var spawnPoint = UnityEngine.Object.FindObjectOfType<BattleZone>().GetSpawnPointByIndex(respawn.GetInt("spawnPointId"));
            // The host places the respawned unit exactly on the spawn point with that index.
            Assert.Equal(spawnPoint.position, Unit(bob.Id).transform.position);
        }
    }

    [Fact]
    public void JumpOnlyFromTheGroundAndRoarHealsAfterItsDelayWithInputLocked()
    {
        using (var game = ToBattle(out var bob))
        {
            var me = Unit(MyId).transform;
            var ground = me.position.y;
            // The hit indicator's animator object is inactive before any damage and turns active
            // after the first hit.
            var hurt = Engine.GetField<WidgetAnimator>(Engine.GetField<HitVisualizer>(UnityEngine.Object.FindObjectOfType<BattleWindow>(), "_hitVisualizer"), "_animator").gameObject;
            Assert.False(hurt.activeSelf);
            game.Type("click _jumpController", "wait 0.4");
            // After 0.4 s in the air the unit is more than one unit above the ground.
            Assert.True(me.position.y > ground + 1, "in the air");
            // A second jump while airborne must send nothing; the Single check below counts
            // exactly one jump effect.
            game.Type("click _jumpController");
            game.WaitUntil(() => me.position.y <= ground, "landed");
            Assert.Single(bob.All("effect", MyId), effect => effect.GetInt("effectType") == (int)Battle_EffectType.Jump);

            // The rival takes 30 off the local player, so health goes from 100 to 70.
            bob.Send(new Battle_ChangePlayerHPCommand(bob.Id, MyId, -30f));
            bob.Await("hpChange", senderId: bob.Id);
            var nick = Unit(MyId).Nick;
            game.WaitFor("\"" + nick + "\" \"70\"");
            Assert.True(hurt.activeSelf);
            // The action tap 0.5 s into the emotion must have no effect, because input is locked.
            game.Type("click _emotionController", "wait 0.5", "click _actionController", "wait 2");
            Assert.Equal((int)Battle_EffectType.Emotion, bob.All("effect", MyId).Single().GetInt("effectType"));
            // No health change has arrived within about 2.5 s, so the heal comes only after its
            // delay.
            Assert.Empty(bob.All("hpChange", MyId));
            var heal = bob.Await("hpChange", senderId: MyId);
            // The heal is the local player's own +20 on itself, taking health from 70 to 90.
            Assert.Equal((MyId, MyId, 20f), (heal.GetInt("id"), heal.GetInt("targetId"), heal.GetFloat("amount")));
            game.WaitFor("\"" + nick + "\" \"90\"");
            // Walking off the edge of the ground after the landing starts the fall from rest.
            Walk(game, me.position + Vector3.right * 100f, () => me.position.y < ground - 0.01f, "off the edge");
            var edge = me.position.y;
            game.Type("wait 0.1");
            // Less than 0.6 of fall in the first 0.1 s means the fall starts from rest, not from
            // the speed left over from the jump.
            Assert.True(me.position.y > edge - 0.6f, "fell " + (edge - me.position.y) + " in 0.1 s");
        }
    }

    [Fact]
    public void WeaponIsPickedUpForBothThenThrownAndItsHitHurtsOnce()
    {
        using (var game = ToBattle(out var bob))
        {
            // The weapon pickups on the map, keyed by spawn point id.
            var weapons = Engine.GetField<Dictionary<int, WeaponModelBase>>(UnityEngine.Object.FindObjectOfType<WeaponsHandler>(), "_battleWeapons");
            // The throw button is hidden while the player is bare-handed.
            Assert.False(Shown("_throwController"));
            // Another sync, and a respawn at a point whose weapon is in place, add no second weapon there.
            var sync = new SFSObject();
            var bareHands = new SFSObject();
            bareHands.PutInt("spawnPointId", 0);
            sync.PutSFSArray("weaponsList", new SFSArray());
            sync.GetSFSArray("weaponsList").AddSFSObject(bareHands);
            EventController.Instance.GetEvent<Battle_WeaponsListUpdatedEvent>().Publish(new Battle_WeaponsListUpdatedEvent(sync));
            var respawn = new SFSObject();
            respawn.PutSFSObject("weapon", new SFSObject());
            respawn.GetSFSObject("weapon").PutInt("spawnPointId", 1);
            EventController.Instance.GetEvent<Battle_WeaponRespawnEvent>().Publish(new Battle_WeaponRespawnEvent(respawn));
            // The engine's static list of live objects, read by reflection.
            var objects = (List<GameObject>)typeof(Engine).GetField("_objects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The number of weapon objects must equal the handler's count, so neither event
            // created a second object.
            Assert.Equal(weapons.Count, objects.Count(o => o.GetComponent<WeaponModelBase>() != null));
            Walk(game, weapons[1].transform.position, () => Shown("_interactionController"), "the interact button");
            game.Type("click _interactionController");
            // The rival sees the pickup at spawn point 1 removed and the local player's weapon
            // changed.
            Assert.Equal(1, bob.Await("weaponDelete").GetInt("spawnPointId"));
            Assert.Equal(MyId, bob.Await("weaponChange").GetInt("id"));
            // The pickup leaves the table and the throw button appears.
            game.WaitUntil(() => !weapons.ContainsKey(1) && Shown("_throwController"), "pickup gone, throw button shown");

            // The rival stands 10.4 units ahead for the throw.
            StandInFront(game, bob, 10.4f);
            game.Type("click _throwController");
            Assert.Equal(MyId, bob.Await("throwWeapon").GetInt("id"));
            game.WaitUntil(() => UnityEngine.Object.FindObjectOfType<ThrownWeapon>() != null, "the projectile");
            // The rival's health change is sent by the local player, and comes once at -20.
            var hit = bob.Await("hpChange", senderId: MyId);
            Assert.Equal((bob.Id, -20f), (hit.GetInt("targetId"), hit.GetFloat("amount")));
            // The health shown drops from 100 to 80.
            game.WaitFor("\"bob\" \"80\"");
            // The projectile is gone once it has hit.
            Assert.Null(UnityEngine.Object.FindObjectOfType<ThrownWeapon>());
            // Bare hands again: the throw is refused.
            game.Type("wait 1", "click _throwController", "wait 1");
            // No health change and no throw follow the second tap.
            Assert.Empty(bob.All("hpChange", MyId));
            Assert.Empty(bob.All("throwWeapon", MyId));
        }
    }

    /// <summary>Puts spells in the account's bag before the battle reads it.</summary>
    private static Action<GameDriver> WithSpell(string itemId, int amount)
    {
        return game =>
        {
            var item = new SFSObject();
            item.PutUtfString("itemId", itemId);
            item.PutInt("itemAmount", amount);
            var login = EntryPoint.Instance.UserModel.GetValue<string>(BTOUserModel.Route_UserLogin);
            game.Server.FindAccountByLogin(login).PublicInfo.GetSFSArray("bag").AddSFSObject(item);
        };
    }

    private const string Fire = "soft_magic_fire_01";

    /// <summary>
    /// Exactly one slot of the magic view must be of the fire type.
    /// </summary>
    private static MagicActivatorWidget FireSlot => UnityEngine.Object.FindObjectOfType<MagicActivatorView>().GetComponentsInChildren<MagicActivatorWidget>().Single(w => w.MagicType == MagicType.Fire);

    private static bool FireSlotEnabled => Engine.GetField<Button>(FireSlot, "_actionButton").interactable;

    /// <summary>
    /// The spell count in the bag controller's private table. The indexer throws if the spell id is
    /// not a key.
    /// </summary>
    private static int FireCount => Engine.GetField<Dictionary<string, int>>(
        Engine.GetField<UserBagController>(UnityEngine.Object.FindObjectOfType<MagicController>(), "_userBagController"), "_userBag")[Fire];

    /// <summary>Picks the fire spell and taps the ground under the second player.</summary>
    private static void CastFireOn(GameDriver game, Rival bob)
    {
        game.Type("click magic_fire/_actionButton");
        // Aims one unit below the rival's position and converts that point to screen coordinates
        // for a press and release on the navigator.
        var screen = Camera.main.WorldToScreenPoint(Unit(bob.Id).transform.position + Vector3.down);
        game.Type(FormattableString.Invariant($"press _magicNavigator {screen.x} {screen.y}"), "release _magicNavigator");
    }

    [Fact]
    public void MagicFromTheBagHitsInRangeShowsForBothLocksTheSlotAndLowersTheBag()
    {
        using (var game = ToBattle(out var bob, WithSpell(Fire, 2)))
        {
            // The slot enables once the bag has arrived.
            game.WaitUntil(() => FireSlotEnabled, "the fire slot");
            StandInFront(game, bob, 5f);
            CastFireOn(game, bob);
            var effect = bob.Await("effect");
            // The rival sees a magic effect that carries the spell id as its custom data.
            Assert.Equal(((int)Battle_EffectType.Magic, Fire), (effect.GetInt("effectType"), effect.GetUtfString("effectCustomData")));
            var hit = bob.Await("hpChange", senderId: MyId);
            // The spell takes 35 off the rival, so 100 becomes 65.
            Assert.Equal((bob.Id, -35f), (hit.GetInt("targetId"), hit.GetFloat("amount")));
            game.WaitFor("\"bob\" \"65\"");
            var pool = Engine.GetField<List<FXPool>>(FXPoolCollector.Instance, "_fxPools").Single(p => p.SpawnName == Fire);
            var shown = Engine.GetField<List<FXWrapper>>(pool, "_activeWrappers").Single();
            // The pool for this spell has exactly one active effect, and it is within 1.5 units of
            // the target.
            Assert.True((shown.transform.position - Unit(bob.Id).transform.position).magnitude < 1.5f, "the effect at the target");
            Assert.False(FireSlotEnabled);
            // After the cast, the slot is disabled and the count drops from 2 to 1.
            Assert.Equal(1, FireCount);
        }
    }

    [Fact]
    public void OwnRespawnRestoresTheBagAsReceivedAtTheStart()
    {
        using (var game = ToBattle(out var bob, WithSpell(Fire, 1)))
        {
            game.WaitUntil(() => FireSlotEnabled, "the fire slot");
            StandInFront(game, bob, 5f);
            CastFireOn(game, bob);
            game.WaitUntil(() => FireCount == 0, "the spell spent");
            // Once the one spell is spent, the rival takes 100 off the local player, which kills
            // him.
            bob.Send(new Battle_ChangePlayerHPCommand(bob.Id, MyId, -100f));
            game.WaitUntil(() => Unit(MyId) == null, "own death");
            game.WaitUntil(() => Unit(MyId) != null, "own respawn", GameServer.RespawnDelay + 2);
            // After the respawn, the count is back to the 1 held at the start and the slot is
            // usable again.
            Assert.Equal(1, FireCount);
            Assert.True(FireSlotEnabled);
        }
    }

    [Fact]
    public void ChatReachesTheOtherAndEmojiShowsOverTheSenderForBoth()
    {
        using (var game = ToBattle(out var bob))
        {
            game.Type("click _chatButton", "type _sendField hello", "click _sendButton");
            // The rival receives the chat text as a public message from the local player.
            Assert.Equal("hello", bob.Await("publicMessage", senderId: MyId).GetUtfString("message"));
            // Sends the rival's appearance id, nick and text; the host shows the text.
            bob.Send(new Battle_UserPublicMessageCommand(bob.Id, "soft_appearence_default", "bob", "hi there"));
            game.WaitFor("\"hi there\"");

            game.Type("click _closeButton", "click _showEmojiButton", "click emoji_smile/_actionButton");
            // An emoji goes out as its name in brackets.
            Assert.Equal("[smile]", bob.Await("publicMessage", senderId: MyId).GetUtfString("message"));
            bob.Send(new Battle_UserPublicMessageCommand(bob.Id, "soft_appearence_default", "bob", "[laugh]"));
            game.WaitFor("EmojiController: ");
            // Each player's emoji picture shows the sprite named by that player's own message.
            game.WaitUntil(() => Emoji(bob.Id) == "laugh" && Emoji(MyId) == "smile", "emoji over both players");
            var records = UnityEngine.Object.FindObjectOfType<EmojiReceiverView>().GetComponentsInChildren<EmojiRecordWidget>();
            // Records are listed in the order sent: the local player's first, then the rival's.
            Assert.Equal(new[] { Unit(MyId).Nick, "bob" }, records.Select(r => Engine.GetField<Text>(r, "_nickText").text));
        }
    }

    private static string Emoji(int id)
    {
        // Returns the name of the sprite over that player, or null when there is none.
        var links = Engine.GetField<Dictionary<int, PlayerVisualInfo>>(UnityEngine.Object.FindObjectOfType<PlayersHandler>(), "_visualLinks");
        return Engine.GetField<Image>(links[id], "_emojiPicture").sprite?.name;
    }

    [Fact]
    public void StatsTableShowsWhileHeldKillStreakTextAndZoomPresets()
    {
        using (var game = ToBattle(out var bob))
        {
            var nick = Unit(MyId).Nick;
            game.Type("press _statButton");
            // The table shows only while the button is held. Its row order comes from the sort
            // that the stat-table test checks.
            game.WaitFor("StatController: \"bob\" \"0\" \"0\" \"" + nick + "\" \"0\" \"0\"");
            game.Type("release _statButton", "wait 0.5");
            // Looks only at the last screen dump, taken after the release.
            Assert.DoesNotContain("StatController", game.Output.Substring(game.Output.LastIndexOf("-- screen --")));

            KillBob(game, bob);
            bob.Await("playerRespawn", GameServer.RespawnDelay + 2);
            game.WaitUntil(() => Unit(bob.Id) != null, "bob respawned");
            game.Type("wait 0.5");
            KillBob(game, bob);
            // The localized text for key "piggy_0" appears after the second kill in a row.
            game.WaitFor("\"" + GameDriver.Text("piggy_0") + "\"");
            game.Type("press _statButton");
            // The local player is now first with 2 kills and 0 deaths; the rival has 0 kills and 2
            // deaths.
            game.WaitFor("StatController: \"" + nick + "\" \"2\" \"0\" \"bob\" \"0\" \"2\"");
            game.Type("release _statButton");

            // The camera eases to the preset height over the player: 10, 12.5, 15, then 10 again.
            var rig = UnityEngine.Object.FindObjectOfType<CameraController>().transform;
            foreach (var height in new[] { 12.5f, 15f, 10f })
            {
                // Each tap moves to the next preset, and two seconds allow the ease. The check
                // allows 0.2 of error.
                game.Type("click _zoomButton", "wait 2");
                Assert.Equal(height, rig.position.y - Unit(MyId).transform.position.y, 0.2f);
            }
        }
    }

    [Fact]
    public void MonsterModeKeyIsTakenDroppedOnDeathAndHeldToTheEndByTheWinner()
    {
        // A 3-second start and a 2-second hold keep the test short; Dispose restores both.
        GameServer.MonsterModeStartDelay = 3f;
        GameServer.KeyHoldTime = 2f;
        using (var game = ToBattle(out var bob))
        {
            game.WaitFor(" / " + GameDriver.Text("window.battle.monster_mode_soon"));
            game.WaitFor(GameDriver.Text("window.battle.monster_mode_grab"));
            var key = UnityEngine.Object.FindObjectOfType<MonsterKeyModelBase>();
            var me = Unit(MyId);
            // Walks until the local unit's interaction target is the key's trigger.
            Walk(game, key.transform.position, () => Engine.GetField<IInteractable>(me, "_interactionTarget") is MonsterKeyTrigger, "at the key");
            game.Type("click _interactionController");
            // The rival is told that the local player has started the hold countdown.
            Assert.Equal(MyId, bob.Await("monsterKeyCountDown").GetInt("id"));
            game.WaitFor(" / " + GameDriver.Text("window.battle.monster_mode_keep"));
            // The key object is gone while the key is carried.
            Assert.Null(UnityEngine.Object.FindObjectOfType<MonsterKeyModelBase>());

            // A moment for the last location sent after the stop to reach the server.
            game.Type("wait 0.3");
            // The position is recorded after the short wait, once the last location has reached
            // the server.
            var lastPosition = me.transform.position;
            bob.Send(new Battle_ChangePlayerHPCommand(bob.Id, MyId, -100f));
            bob.Await("monsterKeyLose");
            game.WaitUntil(() => UnityEngine.Object.FindObjectOfType<MonsterKeyModelBase>() != null, "the dropped key");
            // The dropped key appears one unit above the holder's last reported position.
            Assert.Equal(lastPosition + Vector3.up, UnityEngine.Object.FindObjectOfType<MonsterKeyModelBase>().transform.position);
            game.WaitFor(GameDriver.Text("window.battle.monster_mode_grab"));

            // The rival takes the key by command alone, without walking to it.
            bob.Send(new Battle_MonsterKeyTakeCommand(bob.Id));
            game.WaitFor(" / " + GameDriver.Text("window.battle.monster_mode_fight"));
            // After the hold time, the rival is named the winner.
            Assert.Equal(bob.Id, bob.Await("monsterModeFinish", GameServer.KeyHoldTime + 2).GetInt("id"));
            game.WaitFor("BattleFinishController: <soft_appearence_default> \"bob\" \"1\" \"0\"");
            game.Type("click _exitButton");
            game.WaitFor("GameMenuWindow:");
        }
    }

    [Fact]
    public void LeavingAsksWithTheKillsThenTheLobbyAddsThemToTheLeaderboardAndAsksToFollow()
    {
        using (var game = ToBattle(out var bob))
        {
            KillBob(game, bob);
            // Waits on the unit's return rather than on the respawn message.
            game.WaitUntil(() => Unit(bob.Id) != null, "bob respawned", GameServer.RespawnDelay + 2);
            game.Type("wait 0.5");
            KillBob(game, bob);
            game.Type("click _leaveBattle");
            // The quit prompt is formatted with the 2 kills.
            game.WaitFor(string.Format(GameDriver.Text("window.battle.wanna_quit_message"), 2));
            game.Type("click _acceptButton");
            game.WaitFor("DevUsWindow:");
            int? score = null;
            // The leaderboard query answers through a Done callback, so the score is polled until
            // it is set.
            EntryPoint.Instance.LeaderboardService.GetSelfLeaderboard(GameConstants.LeaderboardStatistic).Done(entry => score = entry.Score);
            game.WaitUntil(() => score != null, "the leaderboard");
            // The battle's 2 kills are added to the leaderboard.
            Assert.Equal(2, score);
        }
    }

    [Fact]
    public void StatTableSortsByKillsThenFewerDeathsThenHigherId()
    {
        using (var game = new GameDriver())
        {
            game.ToMenuAsGuest();
            var stat = new StatModel();
            stat.Init();
            var players = new SFSArray();
            // Each tuple is (id, kills, deaths).
            foreach (var (id, kills, deaths) in new[] { (1, 0, 2), (2, 1, 0), (3, 0, 1), (4, 0, 1) })
                players.AddSFSObject(PlayerData(id, kills, deaths));
            var sync = new SFSObject();
            sync.PutSFSArray("playersList", players);
            EventController.Instance.GetEvent<Battle_PlayersListUpdatedEvent>().Publish(new Battle_PlayersListUpdatedEvent(sync));
            // Player 2 has the most kills. Players 4 and 3 tie at 0 kills and 1 death, so the
            // higher id comes first. Player 1 is last with 2 deaths.
            Assert.Equal(new[] { 2, 4, 3, 1 }, stat.CurrentStat.Select(entry => entry.Id));

            var dead = new SFSObject();
            dead.PutInt("id", 1);
            dead.PutInt("targetId", 2);
            // The death event needs both public-info objects, even empty.
            dead.PutSFSObject("actorPublicInfo", new SFSObject());
            dead.PutSFSObject("targetPublicInfo", new SFSObject());
            EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Publish(new Battle_PlayerDeadEvent(dead));
            // Player 1 kills player 2, so both are at 1 kill. Player 2, with 1 death, stays ahead
            // of player 1, with 2 deaths; players 4 and 3 follow.
            Assert.Equal(new[] { 2, 1, 4, 3 }, stat.CurrentStat.Select(entry => entry.Id));

            // Killed by oneself: the one entry gains the kill and the death.
            dead.PutInt("id", 3);
            dead.PutInt("targetId", 3);
            EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Publish(new Battle_PlayerDeadEvent(dead));
            // Player 3 goes from 0 kills and 1 death to 1 kill and 2 deaths.
            Assert.Equal((1, 2), stat.CurrentStat.Where(entry => entry.Id == 3).Select(entry => (entry.Kills, entry.Deaths)).Single());
            stat.DeInit();
        }
    }

    /// <summary>A player as the server sends it in a sync or a respawn.</summary>
    private static SFSObject PlayerData(int id, int kills = 0, int deaths = 0)
    {
        // The fields a player entry carries, with empty public info and weapon, full health and
        // spawn point 0.
        var player = new SFSObject();
        player.PutInt("id", id);
        player.PutSFSObject("publicInfo", new SFSObject());
        player.PutFloat("health", 100f);
        player.PutSFSObject("currentWeapon", new SFSObject());
        player.PutInt("spawnPointId", 0);
        player.PutInt("kills", kills);
        player.PutInt("deaths", deaths);
        foreach (var key in new[] { "position", "rotation" })
        {
            var zero = new SFSArray();
            // Position and rotation are each three zero floats.
            for (int i = 0; i < 3; i++) zero.AddFloat(0f);
            player.PutSFSArray(key, zero);
        }
        return player;
    }

    [Fact]
    public void BagUseAndOwnRespawnBeforeTheBagArrivesDoNothing()
    {
        using (var game = new GameDriver())
        {
            game.ToMenuAsGuest();
            var bag = new UserBagController();
            Dictionary<string, int> received = null;
            // Records the counts the first time the bag is updated.
            bag.BagUpdated += counts => received = counts;
            bag.Init();
            // Using a spell and an own respawn arrive before the bag has loaded.
            bag.UseItemFromBag(Fire);
            var respawn = new SFSObject();
            respawn.PutSFSObject("player", PlayerData(MyId));
            EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Publish(new Battle_PlayerRespawnEvent(respawn));
            // Neither changed or reported a bag.
            Assert.Null(received);
            // The bag from the server arrives later and is reported then.
            game.WaitUntil(() => received != null, "the bag");
            bag.Deinit();
        }
    }

    [Fact]
    public void ShifterDropsTheOldestOverTheLimitAndExpiresOneItemPerInterval()
    {
        Engine.Reset();
        var view = new GameObject("Journal").AddComponent<JournalView>();
        // The record prefab is set by reflection because the view reads it from a private field.
        Engine.SetField(view, "_journalRecordPrefab", Engine.CreatePrefab("JournalRecord").AddComponent<JournalRecord>());
        // Init takes 1 second and 2. In the trace below, at most two records stay and one expires
        // per second.
        view.Init(1f, 2);
        var items = Engine.GetField<List<ShifterItemBase>>(view, "_shifterItems");
        string Killers() => string.Join(",", items.Select(item => Engine.GetField<Text>(item, "_killerText").text));
        foreach (var killer in new[] { "a", "b", "c" })
        {
            // Records "a", "b" and "c" are added one step apart; the third drops "a", the oldest.
            view.AddItem(new JournalRecordContext(killer, "x"));
            Engine.Step();
        }
        Assert.Equal("b,c", Killers());
        // Each wait of just over one second removes the oldest of the remaining records: "b", then
        // "c".
        Engine.Execute("wait 1.05");
        Assert.Equal("c", Killers());
        Engine.Execute("wait 1.05");
        Assert.Equal("", Killers());
        Engine.Reset();
    }

    [Fact]
    public void CameraSetToAPointAfterFollowingAFighterGoesToThePoint()
    {
        Engine.Reset();
        var camera = new GameObject("Camera").AddComponent<CameraController>();
        var fighter = new GameObject("Fighter").transform;
        fighter.position = new Vector3(10f, 0f, 0f);
        // Following the fighter at x = 10 and then being set to a point at x = -10 must leave no
        // pull toward the fighter.
        camera.Init(fighter);
        camera.Deinit();
        camera.Init(new Vector3(-10f, 0f, 0f));
        Engine.Execute("wait 3");
        // After 3 s the wrapper is within one unit of the point.
        Assert.True(Engine.GetField<Transform>(camera, "_cameraWrapper").position.x < -9f);
        camera.Deinit();
        Engine.Reset();
    }

    [Fact]
    public void TimerFiresOnceAfterItsTimeAndCanBeReplacedDroppedOrSetAgainFromItsCallback()
    {
        var timers = new TimerManager();
        var fired = new List<string>();
        timers.SetTimer("a", 1f, name => fired.Add(name));
        timers.SetTimer("b", 1f, name => { fired.Add(name); timers.SetTimer("b", 1f, again => fired.Add(again + "2")); });
        timers.SetTimer("c", 1f, name => fired.Add(name));
        // Setting "a" again replaces it: one 2-second timer with the "!" callback. Dropping "c"
        // means it never fires.
        timers.SetTimer("a", 2f, name => fired.Add(name + "!"));
        timers.DropTimer("c");
        // At 1 s nothing fires, though "b" was set for 1 s; it fires on the update that reaches
        // 1.5 s.
        timers.Update(1f);
        Assert.Empty(fired);
        timers.Update(0.5f);
        Assert.Equal(new[] { "b" }, fired);
        timers.Update(1f);
        // At 2.5 s the replaced "a" fires. The "b" set again from its own callback at 1.5 s has
        // only reached 1 s.
        Assert.Equal(new[] { "b", "a!" }, fired);
        timers.Update(1f);
        // At 3.5 s the second "b" fires.
        Assert.Equal(new[] { "b", "a!", "b2" }, fired);
        timers.Update(5f);
        // Each timer fires once, so a long update adds nothing more.
        Assert.Equal(3, fired.Count);

        // Of two timers due in one update, whichever fires first drops the other; the rest still fire.
        timers.SetTimer("x", 1f, name => { fired.Add(name); timers.DropTimer("y"); });
        timers.SetTimer("y", 1f, name => { fired.Add(name); timers.DropTimer("x"); });
        timers.SetTimer("z", 1f, name => fired.Add(name));
        timers.Update(2f);
        // Only one of x and y fires, plus z, which takes the count from 3 to 5.
        Assert.Equal(5, fired.Count);
        Assert.Contains("z", fired);
    }
}
