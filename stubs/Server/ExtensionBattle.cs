// Stands in for the battle half of the game server's room extension: players, health, deaths and
// respawns, weapon pickups and the monster mode (grab the key and hold it), kept per room.
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

namespace StandInServer
{
    public partial class GameServer
    {
        public const float WeaponRespawnDelay = 10f;
        // Settable, so a test can shorten them.
        public static float MonsterModeStartDelay = 60f;
        public static float RespawnDelay = 3f;
        public static float KeyHoldTime = 30f;
        public const float MaxHealth = 100f;

        /// <summary>One fighter in a battle room.</summary>
        class BattlePlayer
        {
            public Session Session;
            public float Health = MaxHealth;
            public int WeaponPointId, SpawnPointId, Kills, Deaths;
            public float[] Position = new float[3], Rotation = new float[3];
            public long RespawnAt;
            public bool Dead => Health <= 0f;
        }

        /// <summary>The state of one battle room, kept in ServerRoom.State; times are in ms.</summary>
        class BattleState
        {
            public readonly Dictionary<int, BattlePlayer> Players = new Dictionary<int, BattlePlayer>();
            /// <summary>Taken weapon points and when each comes back.</summary>
            public readonly Dictionary<int, long> TakenWeapons = new Dictionary<int, long>();
            public long MonsterStartTime;
            public bool MonsterStarted, MonsterFinished, KeyOnGround;
            public BattlePlayer Carrier;
            public long CarrierUntil;
            public int NextSpawnPoint;
        }

        readonly List<ServerRoom> _battleRooms = new List<ServerRoom>();
        readonly Random _random = new Random();

        static long NowMs() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        partial void OnJoinedRoom(Session s, ServerRoom room)
        {
            if (!(room.State is BattleState state))
            {
                room.State = state = new BattleState { MonsterStartTime = NowMs() + (long)(MonsterModeStartDelay * 1000) };
                _battleRooms.Add(room);
            }
            state.Players[s.Account.Id] = new BattlePlayer { Session = s, SpawnPointId = state.NextSpawnPoint++ };
            // Dead fighters are left out, or the others' clients would add them as living units; their respawn adds them.
            ISFSArray players = new SFSArray();
            foreach (BattlePlayer player in state.Players.Values.Where(p => !p.Dead)) players.AddSFSObject(Record(player));
            ISFSObject playersSync = new SFSObject();
            playersSync.PutSFSArray("playersList", players);
            SendToRoom(room, "playersSync", playersSync);
            // Point 0 (bare hands) is never a pickup, so it is listed as not in place with the taken ones.
            ISFSArray weapons = new SFSArray();
            foreach (int pointId in state.TakenWeapons.Keys.Prepend(0)) weapons.AddSFSObject(WeaponPoint(pointId));
            ISFSObject weaponsSync = new SFSObject();
            weaponsSync.PutSFSArray("weaponsList", weapons);
            Send(s, "weaponsSync", weaponsSync);
            ISFSObject init = new SFSObject();
            init.PutLong("startTime", state.MonsterStartTime);
            init.PutLong("serverTime", NowMs());
            Send(s, "monsterModeInit", init);
        }

        partial void OnLeavingRoom(Session s, ServerRoom room)
        {
            if (!(room.State is BattleState state) || !state.Players.Remove(s.Account.Id, out BattlePlayer player)) return;
            if (state.Carrier == player) LoseKey(room, state, s);
            if (state.Players.Count > 0) return;
            room.State = null;
            _battleRooms.Remove(room);
        }

        partial void OnTick(float deltaSeconds)
        {
            long now = NowMs();
            foreach (ServerRoom room in _battleRooms.ToArray())
            {
                BattleState state = (BattleState)room.State;
                if (!state.MonsterStarted && now >= state.MonsterStartTime) StartMonsterMode(room, state);
                if (state.Carrier != null && now >= state.CarrierUntil)
                {
                    ISFSObject finish = new SFSObject();
                    finish.PutInt("id", state.Carrier.Session.Account.Id);
                    state.Carrier = null;
                    state.MonsterFinished = true;
                    SendToRoom(room, "monsterModeFinish", finish);
                }
                foreach (BattlePlayer player in state.Players.Values.Where(p => p.Dead && now >= p.RespawnAt))
                {
                    player.Health = MaxHealth;
                    player.SpawnPointId = state.NextSpawnPoint++;
                    ISFSObject respawn = new SFSObject();
                    respawn.PutSFSObject("player", Record(player));
                    SendToRoom(room, "playerRespawn", respawn);
                }
                foreach (int pointId in state.TakenWeapons.Where(w => now >= w.Value).Select(w => w.Key).ToList())
                {
                    state.TakenWeapons.Remove(pointId);
                    ISFSObject weaponRespawn = new SFSObject();
                    weaponRespawn.PutSFSObject("weapon", WeaponPoint(pointId));
                    SendToRoom(room, "weaponRespawn", weaponRespawn);
                }
            }
        }

        void OnBattleRequest(Session from, ServerRoom room, string cmd, ISFSObject data)
        {
            if (!(room.State is BattleState state) || !state.Players.TryGetValue(from.Account.Id, out BattlePlayer player)) return;
            // Broadcasts carry the sender's id and the rest of the request as sent (the sequence too).
            data.PutInt("id", from.Account.Id);
            switch (cmd)
            {
                case "location":
                    player.Position = Floats(data.GetSFSArray("position"));
                    player.Rotation = Floats(data.GetSFSArray("rotation"));
                    SendToRoom(room, cmd, data);
                    break;
                case "effect":
                case "publicMessage":
                    SendToRoom(room, cmd, data);
                    break;
                case "throwWeapon":
                    player.WeaponPointId = 0;
                    SendToRoom(room, cmd, data);
                    break;
                case "hpChange":
                    if (!state.Players.TryGetValue(data.GetInt("targetId"), out BattlePlayer target) || target.Dead) return;
                    SendToRoom(room, cmd, data);
                    target.Health = Math.Clamp(target.Health + data.GetFloat("amount"), 0f, MaxHealth);
                    if (!target.Dead) return;
                    Kill(room, state, player, target);
                    break;
                case "weaponTake":
                    int pointId = data.GetInt("spawnPointId");
                    if (pointId <= 0 || player.Dead || state.TakenWeapons.ContainsKey(pointId)) return;
                    state.TakenWeapons[pointId] = NowMs() + (long)(WeaponRespawnDelay * 1000);
                    player.WeaponPointId = pointId;
                    ISFSObject delete = new SFSObject();
                    delete.PutInt("spawnPointId", pointId);
                    SendToRoom(room, "weaponDelete", delete);
                    ISFSObject change = new SFSObject();
                    change.PutInt("id", from.Account.Id);
                    change.PutSFSObject("weapon", WeaponPoint(pointId));
                    SendToRoom(room, "weaponChange", change);
                    break;
                case "monsterKeyTake":
                    if (!state.KeyOnGround || player.Dead) return;
                    state.KeyOnGround = false;
                    state.Carrier = player;
                    state.CarrierUntil = NowMs() + (long)(KeyHoldTime * 1000);
                    ISFSObject countDown = new SFSObject();
                    countDown.PutInt("id", from.Account.Id);
                    countDown.PutFloat("delay", KeyHoldTime);
                    SendToRoom(room, "monsterKeyCountDown", countDown);
                    break;
            }
        }

        /// <summary>Counts the kill in the room and the accounts, tells the room, drops a carried key.</summary>
        void Kill(ServerRoom room, BattleState state, BattlePlayer killer, BattlePlayer target)
        {
            killer.Kills++;
            target.Deaths++;
            AddStatistic(killer.Session.Account, "kills");
            AddStatistic(target.Session.Account, "deaths");
            SaveAccounts();
            target.WeaponPointId = 0;
            target.RespawnAt = NowMs() + (long)(RespawnDelay * 1000);
            ISFSObject dead = new SFSObject();
            dead.PutInt("id", killer.Session.Account.Id);
            dead.PutInt("targetId", target.Session.Account.Id);
            dead.PutSFSObject("actorPublicInfo", ShortInfo(killer.Session.Account));
            dead.PutSFSObject("targetPublicInfo", ShortInfo(target.Session.Account));
            SendToRoom(room, "playerDead", dead);
            if (state.Carrier == target) LoseKey(room, state, null);
        }

        /// <summary>Puts the key back on the ground where its carrier was, told to all but the leaver.</summary>
        void LoseKey(ServerRoom room, BattleState state, Session leaver)
        {
            ISFSObject lose = new SFSObject();
            lose.PutSFSArray("position", FloatArray(state.Carrier.Position));
            state.Carrier = null;
            state.KeyOnGround = true;
            foreach (Session user in room.Users)
                if (user != leaver) Send(user, "monsterKeyLose", lose);
        }

        void StartMonsterMode(ServerRoom room, BattleState state)
        {
            state.MonsterStarted = state.KeyOnGround = true;
            // The clients zero their stats tables at the start; so does the room.
            foreach (BattlePlayer player in state.Players.Values) player.Kills = player.Deaths = 0;
            SetRoomVariable(room, "hasMonsterModeStarted", true);
            ISFSObject start = new SFSObject();
            start.PutInt("spawnPointId", _random.Next(100));
            SendToRoom(room, "monsterModeStart", start);
        }

        static void AddStatistic(Account account, string key)
        {
            ISFSObject statistics = account.PublicInfo.GetSFSObject("statistics");
            statistics.PutInt(key, statistics.GetInt(key) + 1);
        }

        /// <summary>The player record of playersSync and playerRespawn.</summary>
        static ISFSObject Record(BattlePlayer player)
        {
            ISFSObject record = new SFSObject();
            record.PutInt("id", player.Session.Account.Id);
            record.PutSFSObject("publicInfo", ShortInfo(player.Session.Account));
            record.PutFloat("health", player.Health);
            record.PutSFSObject("currentWeapon", WeaponPoint(player.WeaponPointId));
            record.PutInt("spawnPointId", player.SpawnPointId);
            record.PutInt("kills", player.Kills);
            record.PutInt("deaths", player.Deaths);
            record.PutSFSArray("position", FloatArray(player.Position));
            record.PutSFSArray("rotation", FloatArray(player.Rotation));
            return record;
        }

        /// <summary>Nick, model and colour: the part of the public info that other players see.</summary>
        static ISFSObject ShortInfo(Account account)
        {
            ISFSObject info = new SFSObject();
            info.PutUtfString("nick", account.PublicInfo.GetUtfString("nick"));
            info.PutUtfString("modelId", account.PublicInfo.GetUtfString("modelId"));
            info.PutFloat("color", account.PublicInfo.GetFloat("color"));
            return info;
        }

        static ISFSObject WeaponPoint(int pointId)
        {
            ISFSObject weapon = new SFSObject();
            weapon.PutInt("spawnPointId", pointId);
            return weapon;
        }

        static ISFSArray FloatArray(float[] values)
        {
            ISFSArray array = new SFSArray();
            foreach (float value in values) array.AddFloat(value);
            return array;
        }

        static float[] Floats(ISFSArray array) => new[] { array.GetFloat(0), array.GetFloat(1), array.GetFloat(2) };
    }
}
