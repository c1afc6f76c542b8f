// Stand-in for the Unity engine (part 5): plain physics and the camera. Every collider is seen as an
// axis-aligned box rounded by a radius (a box: radius 0; a sphere: a point with a radius; a capsule or
// CharacterController: an upright segment with a radius); rotation is ignored. Queries and triggers
// measure distances between these shapes; the ground is whatever collider is on the Environment layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
  public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
  [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

  public struct RaycastHit {
    public Vector3 point { get; internal set; }
    public Vector3 normal { get; internal set; }
    public float distance { get; internal set; }
    public Collider collider { get; internal set; }
    public Transform transform => collider?.transform;
  }

  public static class LayerMask {
    static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Environment" };
    public static int NameToLayer(string layerName) => Array.IndexOf(_names, layerName);
    public static int GetMask(params string[] layerNames) =>
      layerNames.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | 1 << i);
  }

  /// <summary>A box [min, max] grown by a radius.</summary>
  struct Shape {
    public Vector3 Min, Max;
    public float Radius;
    public Shape(Vector3 min, Vector3 max, float radius) { Min = min; Max = max; Radius = radius; }
    public static Shape Upright(Vector3 center, float radius, float height) {
      var half = Math.Max(0, height / 2 - radius);
      return new Shape(center - Vector3.up * half, center + Vector3.up * half, radius);
    }
    static float Gap(float minA, float maxA, float minB, float maxB) => Math.Max(0, Math.Max(minB - maxA, minA - maxB));
    public float Distance(Shape other) =>
      new Vector3(Gap(Min.x, Max.x, other.Min.x, other.Max.x), Gap(Min.y, Max.y, other.Min.y, other.Max.y), Gap(Min.z, Max.z, other.Min.z, other.Max.z)).magnitude
      - Radius - other.Radius;
  }

  public class Collider : Component {
    [SerializeField] bool _enabled = true;
    [SerializeField] bool _isTrigger;
    public bool enabled { get => _enabled; set => _enabled = value; }
    public bool isTrigger { get => _isTrigger; set => _isTrigger = value; }
    internal virtual Shape Shape() {
      var s = transform.lossyScale;
      var p = transform.position;
      return new Shape(p - s / 2, p + s / 2, 0);
    }
    internal bool IsLive => enabled && !_destroyed && !gameObject._prefab && gameObject.activeInHierarchy;
  }

  public class BoxCollider : Collider {
    [SerializeField] Vector3 _size = Vector3.one;
    [SerializeField] Vector3 _center;
    public Vector3 size { get => _size; set => _size = value; }
    public Vector3 center { get => _center; set => _center = value; }
    internal override Shape Shape() {
      var c = transform.TransformPoint(_center);
      var half = Vector3.Scale(_size, transform.lossyScale) / 2;
      half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
      return new Shape(c - half, c + half, 0);
    }
  }

  public class SphereCollider : Collider {
    [SerializeField] float _radius = 0.5f;
    public float radius { get => _radius; set => _radius = value; }
    internal override Shape Shape() {
      var s = transform.lossyScale;
      return new Shape(transform.position, transform.position, _radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))));
    }
  }

  public class CapsuleCollider : Collider {
    [SerializeField] float _radius = 0.5f;
    [SerializeField] float _height = 2f;
    public float radius { get => _radius; set => _radius = value; }
    public float height { get => _height; set => _height = value; }
    /// <summary>
    /// Radius and height are used as given, unlike Unity, which scales them by the object's scale
    /// and places the capsule at its center along its direction axis.
    /// </summary>
    internal override Shape Shape() => UnityEngine.Shape.Upright(transform.position, _radius, _height);
  }

  /// <summary>Seen as a box of the object's scale.</summary>
  public class MeshCollider : Collider { }

  /// <summary>An upright capsule at the object's position that Move keeps on the ground.</summary>
  public class CharacterController : Collider {
    [SerializeField] float _radius = 0.5f;
    [SerializeField] float _height = 2f;
    const float SkinWidth = 0.01f, StepOffset = 0.3f;
    public float radius { get => _radius; set => _radius = value; }
    public float height { get => _height; set => _height = value; }
    public bool isGrounded { get; private set; }
    internal override Shape Shape() => UnityEngine.Shape.Upright(transform.position, _radius, _height);

    /// <summary>Moves by motion; a bottom that ends at or below the highest ground top under it (not more
    /// than a step above the old bottom) stands on that ground and is grounded.</summary>
    public CollisionFlags Move(Vector3 motion) {
      // Only colliders on the Environment layer are looked at, and nothing stops sideways or
      // upward motion, so the result is Below or None and never Sides or Above, unlike Unity,
      // which collides the controller with every solid collider in its way.
      var oldBottom = transform.position.y - _height / 2;
      var position = transform.position + motion;
      var footprint = new Shape(position, position, _radius);
      float? ground = null;
      foreach (var c in Physics.Colliders().Where(c => !c.isTrigger && c.gameObject.layer == Physics.EnvironmentLayer)) {
        var shape = c.Shape();
        var flat = new Shape(new Vector3(shape.Min.x, position.y, shape.Min.z), new Vector3(shape.Max.x, position.y, shape.Max.z), shape.Radius);
        var top = shape.Max.y + shape.Radius;
        if (footprint.Distance(flat) <= 0 && top <= oldBottom + StepOffset && (ground == null || top > ground)) ground = top;
      }
      isGrounded = ground.HasValue && position.y - _height / 2 <= ground.Value + SkinWidth;
      if (isGrounded) position.y = Math.Max(position.y, ground.Value + _height / 2);
      transform.position = position;
      return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
    }
  }

  /// <summary>A velocity with gravity, moved each fixed step.</summary>
  public class Rigidbody : Component {
    public Vector3 velocity { get; set; }
    public bool useGravity { get; set; } = true;
    public void AddForce(Vector3 force, ForceMode mode) {
      // No mass is kept, so Force and Impulse act as on a body of mass 1, unlike Unity, which
      // divides them by the mass.
      if (mode == ForceMode.VelocityChange || mode == ForceMode.Impulse) velocity += force;
      else velocity += force * Time.fixedDeltaTime;
    }
  }

  public static class Physics {
    public const int AllLayers = -1;
    public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
    internal static int EnvironmentLayer => LayerMask.NameToLayer("Environment");
    static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

    internal static IEnumerable<Collider> Colliders() =>
      Engine.LiveObjects().ToList().SelectMany(go => go._components.OfType<Collider>()).Where(c => c.IsLive);

    /// <summary>Enabled colliders of live objects within radius of the point.</summary>
    public static Collider[] OverlapSphere(Vector3 position, float radius) {
      var sphere = new Shape(position, position, radius);
      return Colliders().Where(c => c.Shape().Distance(sphere) <= 0).ToArray();
    }

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
      Cast(origin, 0, direction, out _, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);

    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
      Cast(origin, 0, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);

    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
      Cast(ray.origin, 0, ray.direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);

    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
      Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

    /// <summary>The nearest entry of a ray (grown by radius) into a collider on the mask; colliders
    /// that already hold the origin are not hit, as in Unity.</summary>
    static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query) {
      hitInfo = default;
      var dir = direction.normalized;
      var best = maxDistance;
      foreach (var c in Colliders()) {
        if ((layerMask & 1 << c.gameObject.layer) == 0 || c.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
        var shape = c.Shape();
        var grow = shape.Radius + radius;
        float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
        // Round shapes are widened to boxes, so the corners of a sphere's or capsule's box are hit
        // too, unlike Unity, which tests the round surface.
        float[] min = { shape.Min.x - grow, shape.Min.y - grow, shape.Min.z - grow }, max = { shape.Max.x + grow, shape.Max.y + grow, shape.Max.z + grow };
        float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
        int axis = -1;
        for (int i = 0; i < 3; i++) {
          if (Math.Abs(d[i]) < 1e-8f) {
            if (o[i] < min[i] || o[i] > max[i]) { exit = -1; break; }
            continue;
          }
          float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
          if (t1 > t2) (t1, t2) = (t2, t1);
          if (t1 > enter) { enter = t1; axis = i; }
          exit = Math.Min(exit, t2);
        }
        if (axis < 0 || enter < 0 || enter > exit || enter > best) continue;
        best = enter;
        var normal = Vector3.zero;
        // The normal is always a box face normal, even on spheres and capsules, where Unity gives
        // the surface normal.
        if (axis == 0) normal.x = -Math.Sign(d[0]); else if (axis == 1) normal.y = -Math.Sign(d[1]); else normal.z = -Math.Sign(d[2]);
        hitInfo = new RaycastHit { point = origin + dir * enter - normal * radius, normal = normal, distance = enter, collider = c };
      }
      return hitInfo.collider != null;
    }

    /// <summary>One fixed step: bodies move, then OnTriggerEnter/Exit for pairs that began or stopped
    /// overlapping (one of them a trigger, one of them moved by a Rigidbody or CharacterController).</summary>
    internal static void Step(float dt) {
      foreach (var body in Engine.LiveObjects().ToList().Where(go => go.activeInHierarchy).SelectMany(go => go._components.OfType<Rigidbody>()).ToList()) {
        if (body.useGravity) body.velocity += gravity * dt;
        // Bodies here pass through colliders, unlike Unity, which also resolves contacts between
        // them.
        body.transform.position += body.velocity * dt;
      }
      var colliders = Colliders().ToList();
      var shapes = colliders.Select(c => c.Shape()).ToList();
      var touching = new HashSet<(Collider, Collider)>();
      for (int i = 0; i < colliders.Count; i++) {
        for (int j = i + 1; j < colliders.Count; j++) {
          Collider a = colliders[i], b = colliders[j];
          if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && (Moves(a) || Moves(b)) && shapes[i].Distance(shapes[j]) <= 0) touching.Add((a, b));
        }
      }
      // Only Enter and Exit are sent, unlike Unity, which also sends OnTriggerStay each step and
      // OnCollision messages for solid contacts.
      foreach (var (a, b) in touching.Where(p => !_touching.Contains(p)).ToList()) Send(a, b, "OnTriggerEnter");
      foreach (var (a, b) in _touching.Where(p => !touching.Contains(p) && p.Item1.IsLive && p.Item2.IsLive).ToList()) Send(a, b, "OnTriggerExit");
      _touching = touching;
    }

    static bool Moves(Collider c) {
      if (c is CharacterController) return true;
      for (var t = c.transform; t != null; t = t._parent) if (t.gameObject.GetComponent<Rigidbody>() != null) return true;
      return false;
    }

    static void Send(Collider a, Collider b, string message) {
      foreach (var c in a.gameObject._components.ToList()) if (c is MonoBehaviour && c._awoken) Engine.Call(c, message, b);
      foreach (var c in b.gameObject._components.ToList()) if (c is MonoBehaviour && c._awoken) Engine.Call(c, message, a);
    }

    internal static void Reset() {
      _touching.Clear();
      gravity = new Vector3(0, -9.81f, 0);
    }
  }

  /// <summary>A perspective camera (60 degrees vertical) over the Screen size.</summary>
  public class Camera : Behaviour {
    const float FieldOfView = 60f;

    /// <summary>The live camera tagged MainCamera, else the first live camera.</summary>
    public static Camera main {
      get {
        var cameras = Engine.LiveObjects().Where(go => go.activeInHierarchy && !go._dying).SelectMany(go => go._components.OfType<Camera>()).Where(c => c.enabled).ToList();
        // Falls back to an untagged camera, unlike Unity, which gives null when no enabled camera
        // is tagged MainCamera.
        return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
      }
    }

    static float TanHalf => (float)Math.Tan(FieldOfView / 2 * Mathf.Deg2Rad);
    static float Aspect => (float)Screen.width / Screen.height;

    public Ray ScreenPointToRay(Vector3 position) {
      var x = (position.x / Screen.width * 2 - 1) * TanHalf * Aspect;
      var y = (position.y / Screen.height * 2 - 1) * TanHalf;
      // The ray starts at the camera's position, unlike Unity, which starts it on the near clip
      // plane.
      return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
    }

    public Vector3 WorldToScreenPoint(Vector3 position) {
      var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
      var z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
      return new Vector3((local.x / (z * TanHalf * Aspect) + 1) / 2 * Screen.width, (local.y / (z * TanHalf) + 1) / 2 * Screen.height, local.z);
    }
  }
}
