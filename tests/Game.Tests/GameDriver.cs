using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Runs the game in this process as the host builds it (GameSetup), against the stand-in server on
/// the game's port, and drives it with typed lines like a player. One data folder serves the whole
/// process (BTOUserModel reads it once); its files are cleared for each new driver.
/// </summary>
public sealed class GameDriver : IDisposable
{
    private static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    private readonly StringWriter _text = new StringWriter();
    private readonly TextWriter _out;
    private int _mark;

    public GameServer Server { get; }

    public GameDriver()
    {
        Directory.CreateDirectory(DataPath);
        Engine.DataPath = DataPath;
        foreach (var file in Directory.GetFiles(DataPath)) File.Delete(file);
        File.Delete(BTOUserModel.UserModelFullPath);
        Server = new GameServer(GameConstants.PROD_PORT);
        Server.Start();
        _out = TextWriter.Synchronized(_text);
        Start();
    }

    /// <summary>Starts the game again, keeping the data folder and the server, as a second launch. The
    /// game's event hub is a static of the process, so it starts empty as in a new process.</summary>
    public void Start()
    {
        typeof(EventController).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Engine.Out = _out;
        Engine.Reset();
        GameSetup.Register();
        SceneManager.LoadScene("LobbyScene");
    }

    public string Output { get { lock (_out) return _text.ToString(); } }

    /// <summary>Typed lines; `wait S` runs frames at real pace so network replies arrive. Later
    /// WaitFor calls look only at what is printed after these lines.</summary>
    public void Type(params string[] lines)
    {
        foreach (var line in lines)
        {
            var words = line.Split(' ');
            if (words[0] == "wait") RunFor(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture), () => false);
            else Engine.Execute(line);
        }
        _mark = Output.Length;
    }

    /// <summary>Steps frames until the text is printed (after the last typed line or the last match).</summary>
    public void WaitFor(string text, float seconds = 10)
    {
        int at = -1;
        if (!RunFor(seconds, () => (at = Output.IndexOf(text, _mark, StringComparison.Ordinal)) >= 0))
        {
            Assert.Fail("not shown within " + seconds + " s: " + text + "\n--- output since the last step ---\n" + Output.Substring(_mark));
        }
        _mark = at + text.Length;
    }

    public void WaitUntil(Func<bool> condition, string what, float seconds = 10)
    {
        Assert.True(RunFor(seconds, condition), "timed out waiting for " + what);
    }

    /// <summary>The text a localization key stands for, as the game shows it.</summary>
    public static string Text(string key)
    {
        return LocalizationManager.Instance.GetLocalization(key);
    }

    /// <summary>Skips the splash and waits for the sign-in window.</summary>
    public void ToAuthWindow()
    {
        WaitFor("[_skipButton]");
        Type("click _skipButton");
        WaitFor("AuthWindow:");
    }

    public void ToMenuAsGuest()
    {
        ToAuthWindow();
        Type("click _guestButton");
        WaitFor("GameMenuWindow:");
    }

    /// <summary>From now on the game's leaderboard cannot be reached: every request fails.</summary>
    public static void CutLeaderboard()
    {
        typeof(EntryPoint).GetProperty("LeaderboardService").SetValue(EntryPoint.Instance, new UnreachableLeaderboard());
    }

    private sealed class UnreachableLeaderboard : ILeaderboardService
    {
        private static Exception Failure { get { return new Exception("The leaderboard cannot be reached"); } }
        public RSG.IPromise ConnectWithUniqueId(string id) { return RSG.Promise.Rejected(Failure); }
        public RSG.IPromise SetUserName(string name) { return RSG.Promise.Rejected(Failure); }
        public void IncrementUserStatistic(string statistic, int amount) { }
        public RSG.IPromise<LeaderboardResult> GetLeaderboard(string statistic, int maxCount) { return Rejected<LeaderboardResult>(); }
        public RSG.IPromise<LeaderboardEntry> GetSelfLeaderboard(string statistic) { return Rejected<LeaderboardEntry>(); }

        private static RSG.IPromise<T> Rejected<T>()
        {
            var promise = new RSG.Promise<T>();
            promise.Reject(Failure);
            return promise;
        }
    }

    private static bool RunFor(float seconds, Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds >= seconds) return false;
            Engine.Step();
            Thread.Sleep(1000 / 30);
        }
        return true;
    }

    public void Dispose()
    {
        Engine.Reset();
        Server.Stop();
    }
}
