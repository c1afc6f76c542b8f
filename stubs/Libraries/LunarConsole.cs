// Stands in for the Lunar Mobile Console plugin (LunarConsolePlugin): Show prints the last lines
// recorded with Log (to the engine's output) instead of opening an on-screen console.
using System.Collections.Generic;
using UnityEngine;

namespace LunarConsolePlugin
{
    public static class LunarConsole
    {
        private const int MaxLines = 50;
        private static readonly Queue<string> _lines = new Queue<string>();

        /// <summary>Records a line; only the last MaxLines are kept.</summary>
        public static void Log(string line)
        {
            lock (_lines)
            {
                _lines.Enqueue(line);
                if (_lines.Count > MaxLines) _lines.Dequeue();
            }
        }

        public static void Show()
        {
            lock (_lines)
            {
                Engine.Out.WriteLine("--- console: last " + _lines.Count + " lines ---");
                foreach (var line in _lines) Engine.Out.WriteLine(line);
            }
        }
    }
}
