// Stands in for the Lunar Mobile Console plugin (LunarConsolePlugin): Show prints the game's recent log
// lines (UnityEngine.Debug.Log) to the engine's output instead of opening an on-screen console.
using UnityEngine;

namespace LunarConsolePlugin
{
    public static class LunarConsole
    {
        public static void Show()
        {
            string[] lines = Debug.RecentLines;
            Engine.Out.WriteLine("--- console: last " + lines.Length + " lines ---");
            foreach (var line in lines) Engine.Out.WriteLine(line);
        }
    }
}
