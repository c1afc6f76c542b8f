// The engine's part of the start: the data folder, the scenes, the first scene and the frame loop.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// The first argument is the data folder (a second folder is a second player). The loop ends on
    /// `quit` or an exit in the game, or at the end of the typed input (a piped script).
    /// </summary>
    public static void Main(string[] args)
    {
        var dataPath = args.Length > 0
            ? Path.GetFullPath(args[0])
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".brawler", "player1");
        Directory.CreateDirectory(dataPath);
        Engine.DataPath = dataPath;
        GameSetup.Register();
        SceneManager.LoadScene("LobbyScene");
        Engine.Run(Console.In, Console.Out);
    }
}
