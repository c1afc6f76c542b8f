// Stand-in for the Unity engine (part 2): objects, game objects, components, transforms, Instantiate
// (a deep copy of the serialized state with inner references remapped) and the blank placeholders
// that stand in for the scene and prefab content nothing has set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SerializeField : Attribute { }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

  public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

  /// <summary>Base of everything the engine owns. A destroyed object compares equal to null.</summary>
  public class Object {
    string _name = "";
    internal bool _destroyed;
    internal bool _dying;   // Destroy was called; it takes effect at the end of the frame

    public virtual string name { get => _name; set => _name = value; }

    static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
    public static bool operator ==(Object a, Object b) =>
      ReferenceEquals(a, null) || ReferenceEquals(b, null) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object other) => ReferenceEquals(this, other);
    public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
    public override string ToString() => name;

    public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Serialization.Clone(original, parent);
    public static void Destroy(Object obj) => Engine.Destroy(obj);
    public static void DontDestroyOnLoad(Object target) {
      var t = (target as GameObject)?.transform ?? (target as Component)?.transform;
      while (t._parent != null) t = t._parent;
      t.gameObject._keepOnLoad = true;
    }
    public static T FindObjectOfType<T>() where T : Object =>
      Engine.LiveObjects().Where(go => go.activeInHierarchy).SelectMany(go => go._components)
        .OfType<T>().FirstOrDefault(c => !c._dying);
  }

  public sealed class GameObject : Object {
    internal readonly List<Component> _components = new List<Component>();
    internal Transform _transform;
    internal bool _active = true;
    internal bool _prefab;        // part of a template (prefab) that is not in the scene: no lifecycle
    internal bool _keepOnLoad;    // DontDestroyOnLoad

    public string tag { get; set; } = "Untagged";
    public int layer { get; set; }
    public Transform transform => _transform;
    public GameObject gameObject => this;

    public GameObject(string name) : this(name, false) { }

    internal GameObject(string name, bool prefab, bool withTransform = true) {
      this.name = name;
      _prefab = prefab;
      if (withTransform) _transform = (Transform)AddRaw(typeof(RectTransform));
      Engine.Register(this);
    }

    public bool activeSelf => _active;
    public bool activeInHierarchy => _active && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) {
      if (_active == value) return;
      _active = value;
      if (value) Engine.Activate(this);
    }

    internal Component AddRaw(Type type) {
      var component = (Component)Activator.CreateInstance(type, true);
      component._gameObject = this;
      _components.Add(component);
      return component;
    }

    /// <summary>Adds the component, gives its unset serialized fields placeholders and Awakes it when live.</summary>
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    internal Component AddComponent(Type type) {
      var component = AddRaw(type);
      Serialization.FillPlaceholders(component, this);
      if (activeInHierarchy) Engine.Awake(component);
      return component;
    }

    public T GetComponent<T>() {
      foreach (var c in _components) if (c is T t && !c._destroyed) return t;
      return default;
    }

    /// <summary>Components of type T on this object and its active descendants.</summary>
    public T[] GetComponentsInChildren<T>() {
      var found = new List<T>();
      void Walk(GameObject go) {
        found.AddRange(go._components.Where(c => !c._destroyed).OfType<T>());
        foreach (var child in go._transform._children) if (child.gameObject._active) Walk(child.gameObject);
      }
      Walk(this);
      return found.ToArray();
    }

    public bool CompareTag(string tag) => this.tag == tag;

    public void SendMessage(string methodName, SendMessageOptions options) {
      foreach (var c in _components.ToList()) Engine.Call(c, methodName);
    }
  }

  public class Component : Object {
    internal GameObject _gameObject;
    internal bool _awoken, _started;

    public GameObject gameObject => _gameObject;
    public Transform transform => _gameObject._transform;
    public override string name { get => _gameObject.name; set => _gameObject.name = value; }
    public T GetComponent<T>() => _gameObject.GetComponent<T>();
    public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
    public bool CompareTag(string tag) => _gameObject.CompareTag(tag);
  }

  public class Behaviour : Component {
    [SerializeField] bool _enabled = true;
    public bool enabled { get => _enabled; set => _enabled = value; }
  }

  public class MonoBehaviour : Behaviour {
    /// <summary>Calls the method of that name on this component after the delay (game time).</summary>
    public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
  }

  /// <summary>Position, rotation and scale relative to the parent, and the ordered children.</summary>
  public class Transform : Component, IEnumerable {
    internal Transform _parent;
    internal readonly List<Transform> _children = new List<Transform>();
    [SerializeField] Vector3 _localPosition;
    [SerializeField] Quaternion _localRotation = Quaternion.identity;
    [SerializeField] Vector3 _localScale = Vector3.one;

    public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
    public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
    public Vector3 localScale { get => _localScale; set => _localScale = value; }

    Vector3 ToParent(Vector3 p) => _localPosition + _localRotation * Vector3.Scale(_localScale, p);
    Vector3 FromParent(Vector3 p) {
      var q = Quaternion.Inverse(_localRotation) * (p - _localPosition);
      return new Vector3(Divide(q.x, _localScale.x), Divide(q.y, _localScale.y), Divide(q.z, _localScale.z));
    }
    static float Divide(float a, float b) => b == 0 ? 0 : a / b;
    internal Vector3 TransformPoint(Vector3 p) => _parent == null ? ToParent(p) : _parent.TransformPoint(ToParent(p));
    Vector3 InverseTransformPoint(Vector3 p) => FromParent(_parent == null ? p : _parent.InverseTransformPoint(p));
    internal Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

    public Vector3 position {
      get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
      set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
    }
    public Quaternion rotation {
      get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
      set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }
    public Vector3 forward => rotation * Vector3.forward;
    public Transform parent => _parent;

    public void Rotate(Vector3 eulers) => _localRotation = _localRotation * Quaternion.Euler(eulers);
    public void Rotate(Vector3 axis, float angle) => _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);

    /// <summary>Moves this under the parent (null: a root) at the end of its children, keeping the world
    /// position and rotation. Putting it under a template makes it part of the template, and under a
    /// live object makes it live (Awake when it is now active).</summary>
    public void SetParent(Transform parent) {
      for (var t = parent; t != null; t = t._parent) if (t == this) return;
      var worldPosition = position;
      var worldRotation = rotation;
      _parent?._children.Remove(this);
      _parent = parent;
      parent?._children.Add(this);
      position = worldPosition;
      rotation = worldRotation;
      if (parent != null && parent.gameObject._prefab != gameObject._prefab) Engine.MoveWorld(gameObject, parent.gameObject._prefab);
      Engine.Activate(gameObject);
    }

    public int childCount => _children.Count;
    public Transform GetChild(int index) => _children[index];

    /// <summary>Walks the children by live index, as Unity does.</summary>
    public IEnumerator GetEnumerator() {
      for (int i = 0; i < _children.Count; i++) yield return _children[i];
    }

    /// <summary>The descendant at the path of child names ("a/b"), or null.</summary>
    public Transform Find(string path) {
      var t = this;
      foreach (var part in path.Split('/')) {
        t = t._children.FirstOrDefault(c => c.name == part);
        if (t == null) return null;
      }
      return t;
    }
  }

  /// <summary>Every object carries one (Transform plus UI layout); anchoredPosition is the local x, y.</summary>
  public class RectTransform : Transform {
    [SerializeField] Vector2 _sizeDelta = new Vector2(100, 100);
    public Vector2 anchoredPosition {
      get => localPosition;
      set => localPosition = new Vector3(value.x, value.y, localPosition.z);
    }
    public Rect rect => new Rect(-_sizeDelta.x / 2, -_sizeDelta.y / 2, _sizeDelta.x, _sizeDelta.y);
  }

  /// <summary>Which fields Unity serializes, how Instantiate copies them, and the placeholders that
  /// stand in for unset scene and prefab references.</summary>
  static class Serialization {
    static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
    static readonly HashSet<Type> _filling = new HashSet<Type>();
    internal static readonly HashSet<GameObject> Placeholders = new HashSet<GameObject>();
    static readonly Type[] _artTypes = { typeof(Sprite), typeof(AudioClip), typeof(Mesh), typeof(Material) };

    /// <summary>Public or [SerializeField] instance fields of a serializable type, base classes included.</summary>
    internal static FieldInfo[] Fields(Type type) {
      lock (_fields) {
        if (_fields.TryGetValue(type, out var cached)) return cached;
        var list = new List<FieldInfo>();
        for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
          list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
            .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && IsSerializable(f.FieldType)));
        }
        return _fields[type] = list.ToArray();
      }
    }

    static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
    static bool IsPlainClass(Type t) =>
      t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
      && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

    static bool IsSerializable(Type t) =>
      t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlainClass(t)
      || (t.IsArray && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType()))
      || (IsList(t) && IsSerializable(t.GetGenericArguments()[0]));

    /// <summary>Instantiate: copies the template's hierarchy into a live object under the parent.</summary>
    internal static Object Clone(Object original, Transform parent) {
      var template = original as GameObject ?? (original as Component)?.gameObject;
      if (template == null) throw new ArgumentException("Instantiate needs a GameObject or a Component");
      var map = new Dictionary<Object, Object>();
      var root = CloneTree(template, map);
      foreach (var pair in map) if (pair.Key is Component from) CopyFields(from, pair.Value, map);
      root.name = template.name + "(Clone)";
      Engine.MoveWorld(root, false);
      if (parent != null) {
        root._transform._parent = parent;
        parent._children.Add(root._transform);
        if (parent.gameObject._prefab) Engine.MoveWorld(root, true);
      }
      Engine.Activate(root);
      return map[original];
    }

    static GameObject CloneTree(GameObject from, Dictionary<Object, Object> map) {
      var go = new GameObject(from.name, true, false) { tag = from.tag, layer = from.layer, _active = from._active };
      map[from] = go;
      foreach (var c in from._components.Where(c => !c._destroyed)) map[c] = go.AddRaw(c.GetType());
      go._transform = (Transform)map[from._transform];
      foreach (var child in from._transform._children) {
        var childClone = CloneTree(child.gameObject, map);
        childClone._transform._parent = go._transform;
        go._transform._children.Add(childClone._transform);
      }
      return go;
    }

    static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
      foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map));
    }

    static object Copy(object value, Dictionary<Object, Object> map) {
      switch (value) {
        case null: return null;
        case Object o: return map.TryGetValue(o, out var inner) ? inner : o;
        case string _: return value;
        case Array a:
          var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
          for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map), i);
          return array;
        case IList list when IsList(value.GetType()):
          var copy = (IList)Activator.CreateInstance(value.GetType());
          foreach (var item in list) copy.Add(Copy(item, map));
          return copy;
      }
      if (value.GetType().IsValueType) return value;
      var plain = New(value.GetType());
      CopyFields(value, plain, map);
      return plain;
    }

    static object New(Type t) =>
      t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
        ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

    /// <summary>Gives every unset serialized field of the target a blank value (see Blank).</summary>
    internal static void FillPlaceholders(object target, GameObject owner) {
      foreach (var f in Fields(target.GetType())) {
        if (f.GetValue(target) != null || f.FieldType.IsValueType || f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
        var value = Blank(f.FieldType, f.Name, owner);
        if (value != null) f.SetValue(target, value);
      }
    }

    /// <summary>"" for strings, empty arrays and lists, a child object named after the field carrying
    /// the component (null for an abstract type), blank art, and a filled new instance of a
    /// [Serializable] class; null for a type already being filled further up (no endless nesting).</summary>
    static object Blank(Type t, string fieldName, GameObject owner) {
      if (t == typeof(string)) return "";
      if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
      if (IsList(t)) return Activator.CreateInstance(t);
      if (_artTypes.Contains(t)) { var art = (Object)Activator.CreateInstance(t, true); art.name = fieldName; return art; }
      if (t == typeof(AnimationCurve)) return new AnimationCurve();
      if (t == typeof(GameObject)) return Child(owner, fieldName);
      if (typeof(Component).IsAssignableFrom(t)) {
        if (t.IsAbstract || _filling.Contains(t)) return null;
        var child = Child(owner, fieldName);
        if (typeof(Transform).IsAssignableFrom(t)) return child._transform;
        _filling.Add(t);
        try { return child.AddComponent(t); } finally { _filling.Remove(t); }
      }
      if (!IsPlainClass(t) || _filling.Contains(t)) return null;
      _filling.Add(t);
      try { var plain = New(t); FillPlaceholders(plain, owner); return plain; } finally { _filling.Remove(t); }
    }

    static GameObject Child(GameObject owner, string name) {
      var child = new GameObject(name, owner._prefab);
      child._transform._parent = owner._transform;
      owner._transform._children.Add(child._transform);
      Placeholders.Add(child);
      return child;
    }
  }
}
