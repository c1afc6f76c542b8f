// Stands in for the online leaderboard service that the game's LeaderboardService talks to: per title, a
// display name per user id and statistics by user id, reset every week (Monday 00:00 UTC).
// Requests come as messages {c:"lb", op, title, id, name, stat, amount, max} on the game server's port;
// the reply is one message on the same connection.
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

namespace StandInServer
{
    public class Leaderboard
    {
        private class Title
        {
            public readonly Dictionary<string, string> Names = new Dictionary<string, string>();
            public readonly Dictionary<string, Dictionary<string, int>> Statistics = new Dictionary<string, Dictionary<string, int>>();
            public DateTime ResetAt;
        }

        private readonly Dictionary<string, Title> _titles = new Dictionary<string, Title>();

        /// <summary>The next Monday 00:00 UTC after the given time.</summary>
        public static DateTime NextReset(DateTime utcNow)
        {
            int days = ((int)DayOfWeek.Monday - (int)utcNow.DayOfWeek + 7) % 7;
            return utcNow.Date.AddDays(days == 0 ? 7 : days);
        }

        /// <summary>ops: connect, setName, increment, top (players, secondsLeft), self (position, name, score).</summary>
        public ISFSObject Handle(ISFSObject request, DateTime utcNow)
        {
            string titleId = request.GetUtfString("title"), id = request.GetUtfString("id"), stat = request.GetUtfString("stat");
            if (!_titles.TryGetValue(titleId, out Title title)) _titles[titleId] = title = new Title { ResetAt = NextReset(utcNow) };
            if (utcNow >= title.ResetAt)
            {
                title.Statistics.Clear();
                title.ResetAt = NextReset(utcNow);
            }
            if (stat != null && !title.Statistics.ContainsKey(stat)) title.Statistics[stat] = new Dictionary<string, int>();
            var reply = new SFSObject();
            switch (request.GetUtfString("op"))
            {
                case "connect":
                    if (!title.Names.ContainsKey(id)) title.Names[id] = id;
                    break;
                case "setName":
                    title.Names[id] = request.GetUtfString("name");
                    break;
                case "increment":
                    title.Statistics[stat].TryGetValue(id, out int value);
                    title.Statistics[stat][id] = value + request.GetInt("amount");
                    break;
                case "top":
                    var players = new SFSArray();
                    List<string> ranking = Ranking(title.Statistics[stat]);
                    for (int i = 0; i < Math.Min(request.GetInt("max"), ranking.Count); i++) players.AddSFSObject(Entry(title, stat, ranking, ranking[i]));
                    reply.PutSFSArray("players", players);
                    reply.PutLong("secondsLeft", (long)(title.ResetAt - utcNow).TotalSeconds);
                    break;
                case "self":
                    return Entry(title, stat, Ranking(title.Statistics[stat]), id);
                default:
                    reply.PutUtfString("error", "Unknown leaderboard request");
                    break;
            }
            return reply;
        }

        /// <summary>User ids by value descending (ties by id).</summary>
        private static List<string> Ranking(Dictionary<string, int> values)
        {
            return values.OrderByDescending(v => v.Value).ThenBy(v => v.Key, StringComparer.Ordinal).Select(v => v.Key).ToList();
        }

        /// <summary>{position (0-based; after everyone when unranked), name, score}.</summary>
        private static ISFSObject Entry(Title title, string stat, List<string> ranking, string id)
        {
            int position = ranking.IndexOf(id);
            title.Statistics[stat].TryGetValue(id, out int score);
            title.Names.TryGetValue(id, out string name);
            var entry = new SFSObject();
            entry.PutInt("position", position < 0 ? ranking.Count : position);
            entry.PutUtfString("name", name ?? id);
            entry.PutInt("score", score);
            return entry;
        }
    }
}
