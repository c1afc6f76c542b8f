// Stand-in for the Unity engine (part 4): the platform — Application, PlayerPrefs (a file in the data
// folder), Screen, and Input fed by the typed lines of the screen stand-in (`touch`, `back`).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
  public static class Application {
    /// <summary>The host's data folder (Engine.DataPath), created on first use.</summary>
    public static string persistentDataPath {
      get {
        Directory.CreateDirectory(Engine.DataPath);
        return Engine.DataPath;
      }
    }
    public static int targetFrameRate { get; set; } = -1;
    public static void OpenURL(string url) => Engine.Out.WriteLine("open url: " + url);
    /// <summary>Ends Engine.Run after the current frame.</summary>
    public static void Quit() => Engine.QuitRequested = true;
  }

  /// <summary>The game's log: each line is printed and the recent ones are kept for an in-game console.</summary>
  public static class Debug {
    const int KeptLines = 50;
    static readonly Queue<string> _recent = new Queue<string>();

    public static void Log(object message) {
      lock (_recent) {
        _recent.Enqueue(message.ToString());
        if (_recent.Count > KeptLines) _recent.Dequeue();
      }
      Engine.Out.WriteLine(message);
    }

    public static string[] RecentLines { get { lock (_recent) return _recent.ToArray(); } }
  }

  /// <summary>Saved values, kept in playerprefs.txt in the data folder (one "key TAB value" a line).</summary>
  public static class PlayerPrefs {
    static Dictionary<string, float> _values;
    static string _path;

    static Dictionary<string, float> Values {
      get {
        var path = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        if (_values != null && _path == path) return _values;
        _path = path;
        _values = new Dictionary<string, float>();
        if (File.Exists(path)) {
          foreach (var parts in File.ReadAllLines(path).Select(l => l.Split('\t')).Where(p => p.Length == 2)) {
            _values[parts[0]] = float.Parse(parts[1], CultureInfo.InvariantCulture);
          }
        }
        return _values;
      }
    }

    public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var value) ? value : defaultValue;

    public static void SetFloat(string key, float value) {
      Values[key] = value;
      Save();
    }

    public static void DeleteAll() {
      Values.Clear();
      Save();
    }

    static void Save() =>
      File.WriteAllLines(_path, _values.Select(p => p.Key + "\t" + p.Value.ToString("R", CultureInfo.InvariantCulture)));

    internal static void Reset() => _values = null;
  }

  public static class Screen {
    public static int width => 1280;
    public static int height => 720;
    public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
  }

  public static class SleepTimeout {
    public const int NeverSleep = -1;
    public const int SystemSetting = -2;
  }

  public enum KeyCode { None = 0, Escape = 27 }

  public struct Touch {
    public Vector2 position { get; internal set; }
  }

  /// <summary>One held touch (`touch x y` until `release`) and the back key (`back`, down for one frame).</summary>
  public static class Input {
    static Vector2? _touch;
    static bool _escapePending, _escapeDown;

    public static int touchCount => _touch.HasValue ? 1 : 0;

    public static Touch GetTouch(int index) {
      if (index != 0 || !_touch.HasValue) throw new ArgumentException("Index out of bounds.");
      return new Touch { position = _touch.Value };
    }

    public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && _escapeDown;

    internal static void BeginFrame() {
      _escapeDown = _escapePending;
      _escapePending = false;
    }
    internal static void PressBack() => _escapePending = true;
    internal static void SetTouch(Vector2? position) => _touch = position;
    internal static void Reset() {
      _touch = null;
      _escapePending = _escapeDown = false;
    }
  }
}
