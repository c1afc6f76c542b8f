// Stand-in for the Unity engine (part 8): the screen and the touch screen. Instead of drawing, after a
// frame in which what is shown changed it prints the shown state, one line per window:
//   -- screen --
//   AuthWindow: "Sign in" _loginField="alice" [_loginButton] [_guestButton disabled] _remember=on _volume=0.50
// A window is the nearest active object carrying a game component whose type name ends in "Window" or
// "Controller" (nested ones print as Outer/Inner); other controls go under "(screen)". Shown are the
// non-empty texts, buttons, input fields, toggles and sliders of active objects, skipping anything under a
// CanvasGroup with alpha 0. Instead of touching, it takes typed lines:
//   click NAME            pointer down, up and click on NAME (a Button raises onClick if interactable)
//   type NAME text...     sets the InputField's text
//   toggle NAME on|off    sets the Toggle
//   slide NAME 0.3        sets the Slider
//   press NAME [x y]      pointer down (at x y, else at the object's position); release NAME: pointer up
//   drag NAME x y         pointer drag to x y
//   touch x y / release   holds a touch (Input.touchCount, GetTouch) until release
//   back                  Input.GetKeyDown(KeyCode.Escape) is true during the next frame
//   wait SECONDS          runs frames for that much game time
//   quit                  Application.Quit
// NAME is an object name or a path of names ending in it, e.g. AuthWindow/_loginButton (each step may
// also be a component type name, and may skip levels). It resolves among active live objects; NAME#3 is
// the 3rd match in hierarchy order, the number the screen prints after a control whose name repeats.
// An image with a picture prints as <picture name>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine {
  static class Terminal {
    const string NothingShown = "-- screen --\n(nothing shown)";
    static string _shown = NothingShown;
    static readonly Dictionary<GameObject, PointerEventData> _pressed = new Dictionary<GameObject, PointerEventData>();

    internal static void Reset() {
      _shown = NothingShown;
      _pressed.Clear();
    }

    static void Print(string line) => Engine.Out.WriteLine(line);

    internal static bool IsWait(string line, out float seconds) {
      var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
      seconds = 0;
      return words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
    }

    internal static void Execute(string line) {
      var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0) return;
      try {
        Run(words[0], words.Skip(1).ToArray(), line);
      } catch (Exception e) {
        Engine.Report(line, e);
      }
    }

    static void Run(string command, string[] args, string line) {
      if (IsWait(line, out var seconds)) {
        var end = Time.time + seconds;
        while (Time.time < end - 1e-4f && !Engine.QuitRequested) Engine.Step();
        return;
      }
      switch (command) {
        case "back" when args.Length == 0: Input.PressBack(); return;
        case "quit" when args.Length == 0: Application.Quit(); return;
        case "touch" when args.Length == 2: Input.SetTouch(new Vector2(Number(args[0]), Number(args[1]))); return;
        case "release" when args.Length == 0: Input.SetTouch(null); return;
      }
      var go = args.Length > 0 && Known(command) ? Find(args[0]) : null;
      if (go == null) {
        if (!Known(command) || args.Length == 0) Print($"unknown command: {line} (click, type, toggle, slide, press, release, drag, touch, back, wait, quit)");
        return;
      }
      if (!TakesInput(go)) {
        Print($"{args[0]} takes no input now (a CanvasGroup blocks it)");
        return;
      }
      switch (command) {
        case "click":
          var data = new PointerEventData { position = go.transform.position, pressPosition = go.transform.position };
          var button = go.GetComponent<Button>();
          if (button != null && !button.TakesInput) Print($"{args[0]} is disabled");
          var handled = Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
          handled |= Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
          handled |= Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
          if (!handled) Print($"nothing to click on {args[0]}");
          return;
        case "type":
          var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
          Control<InputField>(go, args[0], f => f.text = words.Length > 2 ? words[2] : "");
          return;
        case "toggle" when args.Length == 2 && (args[1] == "on" || args[1] == "off"):
          Control<Toggle>(go, args[0], t => t.isOn = args[1] == "on");
          return;
        case "slide" when args.Length == 2:
          Control<Slider>(go, args[0], s => s.value = Number(args[1]));
          return;
        case "press" when args.Length == 1 || args.Length == 3:
          var at = args.Length == 3 ? new Vector2(Number(args[1]), Number(args[2])) : (Vector2)go.transform.position;
          var press = _pressed[go] = new PointerEventData { position = at, pressPosition = at };
          if (!Send<IPointerDownHandler>(go, h => h.OnPointerDown(press))) Print($"nothing to press on {args[0]}");
          return;
        case "drag" when args.Length == 3:
          var drag = Pressed(go);
          drag.position = new Vector2(Number(args[1]), Number(args[2]));
          if (!Send<IDragHandler>(go, h => h.OnDrag(drag))) Print($"nothing to drag on {args[0]}");
          return;
        case "release" when args.Length == 1:
          var up = Pressed(go);
          _pressed.Remove(go);
          if (!Send<IPointerUpHandler>(go, h => h.OnPointerUp(up))) Print($"nothing to release on {args[0]}");
          return;
      }
      Print($"unknown command: {line}");
    }

    static bool Known(string command) => new[] { "click", "type", "toggle", "slide", "press", "drag", "release" }.Contains(command);
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static PointerEventData Pressed(GameObject go) =>
      _pressed.TryGetValue(go, out var data) ? data : new PointerEventData { position = go.transform.position, pressPosition = go.transform.position };

    static void Control<T>(GameObject go, string name, Action<T> set) where T : Selectable {
      var control = go.GetComponent<T>();
      if (control == null) Print($"{name} has no {typeof(T).Name}");
      else if (!control.TakesInput) Print($"{name} is disabled");
      else set(control);
    }

    /// <summary>Sends a pointer event to the handlers on the object, or on its nearest ancestor that has
    /// one (as Unity's event system does).</summary>
    static bool Send<T>(GameObject go, Action<T> call) where T : class {
      for (var t = go.transform; t != null; t = t._parent) {
        var handlers = t.gameObject._components.Where(c => c is T && (!(c is Behaviour b) || b.enabled) && !c._destroyed).Cast<T>().ToList();
        if (handlers.Count == 0) continue;
        foreach (var handler in handlers) call(handler);
        return true;
      }
      return false;
    }

    static bool TakesInput(GameObject go) {
      for (var t = go.transform; t != null; t = t._parent) {
        if (t.gameObject._components.OfType<CanvasGroup>().Any(g => g.enabled && !g.blocksRaycasts)) return false;
      }
      return true;
    }

    static GameObject Find(string path) {
      var hash = path.LastIndexOf('#');
      var index = hash > 0 && int.TryParse(path.Substring(hash + 1), out var n) ? n : 0;
      var steps = (index > 0 ? path.Substring(0, hash) : path).Split('/');
      var found = Shown().Where(go => Matches(go, steps)).ToList();
      if (found.Count < Math.Max(index, 1)) Print($"no such object: {path}");
      else if (index == 0 && found.Count > 1) Print($"{path} matches {found.Count} objects, using {PathOf(found[0])} (NAME#2 picks the 2nd)");
      return found.ElementAtOrDefault(Math.Max(index, 1) - 1);
    }

    /// <summary>Active live objects in hierarchy order (roots in creation order, children depth first).</summary>
    static IEnumerable<GameObject> Shown() {
      IEnumerable<GameObject> Tree(GameObject go) => go.activeInHierarchy && !go._dying
        ? new[] { go }.Concat(go.transform._children.SelectMany(child => Tree(child.gameObject))) : Enumerable.Empty<GameObject>();
      return Engine.LiveObjects().Where(go => go.transform._parent == null).ToList().SelectMany(Tree);
    }

    static bool Matches(GameObject go, string[] steps) {
      if (!Is(go, steps[steps.Length - 1])) return false;
      var t = go.transform._parent;
      for (int i = steps.Length - 2; i >= 0; i--) {
        while (t != null && !Is(t.gameObject, steps[i])) t = t._parent;
        if (t == null) return false;
        t = t._parent;
      }
      return true;
    }

    static bool Is(GameObject go, string step) => go.name == step || go._components.Any(c => c.GetType().Name == step);

    static string PathOf(GameObject go) => go.transform._parent == null ? go.name : PathOf(go.transform._parent.gameObject) + "/" + go.name;

    // ----- what is shown -----

    static Dictionary<GameObject, int> _numbers;   // the NAME#N number of objects whose name repeats

    internal static void ShowIfChanged() {
      _numbers = Shown().GroupBy(go => go.name).Where(g => g.Count() > 1)
        .SelectMany(g => g.Select((go, i) => (go, i))).ToDictionary(p => p.go, p => p.i + 1);
      var groups = new List<(string window, List<string> items)>();
      foreach (var root in Engine.LiveObjects().Where(go => go.transform._parent == null).ToList()) Walk(root, "(screen)", groups);
      var lines = groups.Where(g => g.items.Count > 0).Select(g => g.window + ": " + string.Join(" ", g.items)).ToList();
      var shown = lines.Count == 0 ? NothingShown : "-- screen --\n" + string.Join("\n", lines);
      if (shown == _shown) return;
      _shown = shown;
      Print(shown);
    }

    static void Walk(GameObject go, string window, List<(string window, List<string> items)> groups) {
      if (!go._active || go._dying || go._components.OfType<CanvasGroup>().Any(g => g.enabled && g.alpha <= 0)) return;
      var windowComponent = go._components.FirstOrDefault(IsWindow);
      if (windowComponent != null) {
        var name = windowComponent.GetType().Name;
        window = window == "(screen)" ? name : window + "/" + name;
      }
      var group = groups.FirstOrDefault(g => g.window == window);
      if (group.items == null) groups.Add(group = (window, new List<string>()));
      foreach (var c in go._components) {
        var item = Describe(c);
        if (item != null) group.items.Add(item);
      }
      foreach (var child in go.transform._children.ToList()) Walk(child.gameObject, window, groups);
    }

    static bool IsWindow(Component c) {
      var type = c.GetType();
      return !(type.Namespace ?? "").StartsWith("UnityEngine") && (type.Name.EndsWith("Window") || type.Name.EndsWith("Controller"));
    }

    static string Describe(Component c) {
      if (c is Behaviour b && !b.enabled) return null;
      var name = _numbers.TryGetValue(c.gameObject, out var number) ? c.name + "#" + number : c.name;
      switch (c) {
        case Text t when t.text.Trim() != "": return "\"" + t.text.Replace("\r", "").Replace("\n", " / ") + "\"";
        case Image image when image.sprite != null: return "<" + image.sprite.name + ">";
        case Button button: return button.interactable ? $"[{name}]" : $"[{name} disabled]";
        case InputField f: return $"{name}=\"{f.text}\"" + (f.interactable ? "" : " (disabled)");
        case Toggle toggle: return $"{name}={(toggle.isOn ? "on" : "off")}";
        case Slider s: return $"{name}={s.value.ToString("0.00", CultureInfo.InvariantCulture)}";
      }
      return null;
    }
  }
}
