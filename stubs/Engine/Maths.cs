// Stand-in for the Unity engine (part 3): vectors, quaternions, colours, Mathf, Random, curves.
// Real maths, with Unity's conventions (left-handed, y up, Euler angles in degrees applied Z, X, Y).
using System;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new Vector2(0, 0);
    public static Vector2 up => new Vector2(0, 1);
    public float magnitude => (float)Math.Sqrt(x * x + y * y);
    public Vector2 normalized { get { var m = magnitude; return m > 1e-5f ? this / m : zero; } }

    /// <summary>Angle from a to b in degrees, positive counter-clockwise, in -180..180.</summary>
    public static float SignedAngle(Vector2 from, Vector2 to) =>
      (float)(Math.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y) * Mathf.Rad2Deg);

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
    public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public override bool Equals(object other) => other is Vector2 v && x == v.x && y == v.y;
    public override int GetHashCode() => HashCode.Combine(x, y);
    public override string ToString() => $"({x:F2}, {y:F2})";
  }

  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 down => new Vector3(0, -1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 right => new Vector3(1, 0, 0);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized { get { var m = magnitude; return m > 1e-5f ? this / m : zero; } }

    internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    internal static Vector3 Cross(Vector3 a, Vector3 b) =>
      new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
      var delta = target - current;
      var distance = delta.magnitude;
      return distance <= maxDistanceDelta || distance == 0 ? target : current + delta / distance * maxDistanceDelta;
    }

    /// <summary>Removes the part along the normal; a zero normal leaves the vector as it is.</summary>
    public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal) {
      var sqr = Dot(planeNormal, planeNormal);
      return sqr < 1e-12f ? vector : vector - planeNormal * (Dot(vector, planeNormal) / sqr);
    }

    /// <summary>Unsigned angle in degrees, 0..180.</summary>
    public static float Angle(Vector3 from, Vector3 to) {
      var denominator = from.magnitude * to.magnitude;
      if (denominator < 1e-10f) return 0;
      return (float)(Math.Acos(Math.Clamp(Dot(from, to) / denominator, -1f, 1f)) * Mathf.Rad2Deg);
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object other) => other is Vector3 v && x == v.x && y == v.y && z == v.z;
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
  }

  public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    internal static Quaternion AngleAxis(float degrees, Vector3 axis) {
      var n = axis.normalized;
      var half = degrees * Mathf.Deg2Rad / 2;
      var s = (float)Math.Sin(half);
      return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
    }

    internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
    static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

    /// <summary>Rotates by z, then x, then y (Unity's order).</summary>
    public static Quaternion Euler(float x, float y, float z) =>
      AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

    public Vector3 eulerAngles {
      get {
        var sinX = Math.Clamp(2 * (w * x - y * z), -1f, 1f);
        double ex = Math.Asin(sinX), ey, ez;
        if (Math.Abs(sinX) < 0.9999f) {
          ey = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
          ez = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
        } else {
          ey = Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
          ez = 0;
        }
        return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
      }
    }

    static float Degrees(double radians) {
      var d = (float)(radians * Mathf.Rad2Deg) % 360f;
      return d < 0 ? d + 360f : d;
    }

    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
      var f = forward.normalized;
      if (f == Vector3.zero) return identity;
      var r = Vector3.Cross(upwards, f).normalized;
      if (r == Vector3.zero) r = Vector3.Cross(Vector3.forward, f).normalized;
      var u = Vector3.Cross(f, r);
      // Rotation matrix with columns r, u, f, turned into a quaternion.
      float m00 = r.x, m11 = u.y, m22 = f.z, trace = m00 + m11 + m22;
      Quaternion q;
      if (trace > 0) {
        var s = (float)Math.Sqrt(trace + 1) * 2;
        q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
      } else if (m00 > m11 && m00 > m22) {
        var s = (float)Math.Sqrt(1 + m00 - m11 - m22) * 2;
        q = new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
      } else if (m11 > m22) {
        var s = (float)Math.Sqrt(1 + m11 - m00 - m22) * 2;
        q = new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
      } else {
        var s = (float)Math.Sqrt(1 + m22 - m00 - m11) * 2;
        q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s);
      }
      return Normalize(q);
    }

    static Quaternion Normalize(Quaternion q) {
      var m = (float)Math.Sqrt(Dot(q, q));
      return m < 1e-10f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
    }

    /// <summary>Normalised linear blend along the shorter way, t clamped to 0..1.</summary>
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
      t = Mathf.Clamp01(t);
      if (Dot(a, b) < 0) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
      return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
    }

    static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
      var dot = Dot(a, b);
      if (dot < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
      if (dot > 0.9995f) return Lerp(a, b, t);
      var theta = Math.Acos(dot);
      float wa = (float)(Math.Sin((1 - t) * theta) / Math.Sin(theta)), wb = (float)(Math.Sin(t * theta) / Math.Sin(theta));
      return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
    }

    internal static float Angle(Quaternion a, Quaternion b) =>
      (float)(Math.Acos(Math.Min(Math.Abs(Dot(a, b)), 1f)) * 2 * Mathf.Rad2Deg);

    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) {
      var angle = Angle(from, to);
      return angle == 0 ? to : Slerp(from, to, Math.Min(1f, maxDegreesDelta / angle));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
      a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
      a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      var u = new Vector3(q.x, q.y, q.z);
      var t = Vector3.Cross(u, v) * 2;
      return v + t * q.w + Vector3.Cross(u, t);
    }

    public override string ToString() => $"({x:F3}, {y:F3}, {z:F3}, {w:F3})";
  }

  public static class Mathf {
    public const float Deg2Rad = (float)(Math.PI / 180), Rad2Deg = (float)(180 / Math.PI);
    public static int Min(int a, int b) => Math.Min(a, b);
    public static int FloorToInt(float f) => (int)Math.Floor(f);
    public static int RoundToInt(float f) => (int)Math.Round(f);
    public static bool Approximately(float a, float b) =>
      Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Sqrt(float f) => (float)Math.Sqrt(f);
    internal static float Clamp01(float f) => f < 0 ? 0 : f > 1 ? 1 : f;

    static readonly int[] _perm = Permutation();
    static int[] Permutation() {
      var p = new int[512];
      var random = new System.Random(0);
      for (int i = 0; i < 256; i++) p[i] = i;
      for (int i = 255; i > 0; i--) { int j = random.Next(i + 1); (p[i], p[j]) = (p[j], p[i]); }
      for (int i = 0; i < 256; i++) p[256 + i] = p[i];
      return p;
    }

    /// <summary>Gradient (Perlin) noise in 0..1, smooth in x and y.</summary>
    public static float PerlinNoise(float x, float y) {
      int xi = (int)Math.Floor(x) & 255, yi = (int)Math.Floor(y) & 255;
      float xf = x - (float)Math.Floor(x), yf = y - (float)Math.Floor(y);
      float u = Fade(xf), v = Fade(yf);
      int aa = _perm[_perm[xi] + yi], ab = _perm[_perm[xi] + yi + 1], ba = _perm[_perm[xi + 1] + yi], bb = _perm[_perm[xi + 1] + yi + 1];
      var x1 = Lerp(Grad(aa, xf, yf), Grad(ba, xf - 1, yf), u);
      var x2 = Lerp(Grad(ab, xf, yf - 1), Grad(bb, xf - 1, yf - 1), u);
      return Clamp01((Lerp(x1, x2, v) + 1) / 2);
    }
    static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
    static float Grad(int hash, float x, float y) => ((hash & 1) == 0 ? x : -x) + ((hash & 2) == 0 ? y : -y);
  }

  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1) { }
    public static Color red => new Color(1, 0, 0);
    public static Color green => new Color(0, 1, 0);
    public static Color blue => new Color(0, 0, 1);
    public static Color yellow => new Color(1, 0.92f, 0.016f);
    public static Color white => new Color(1, 1, 1);
    public static Color Lerp(Color x, Color y, float t) {
      t = Mathf.Clamp01(t);
      return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
    }
    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
  }

  public static class Random {
    static readonly System.Random _random = new System.Random();
    /// <summary>An int from min up to but not including max (min when max &lt;= min).</summary>
    public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
  }

  public struct Keyframe {
    public float time, value;
    public Keyframe(float time, float value) { this.time = time; this.value = value; }
  }

  /// <summary>A curve through its keys, linear between them and flat outside.</summary>
  [Serializable]
  public class AnimationCurve {
    [SerializeField] Keyframe[] _keys;
    public AnimationCurve(params Keyframe[] keys) { _keys = keys ?? new Keyframe[0]; }
    public float Evaluate(float time) {
      if (_keys.Length == 0) return 0;
      if (time <= _keys[0].time) return _keys[0].value;
      for (int i = 1; i < _keys.Length; i++) {
        if (time <= _keys[i].time) {
          var k0 = _keys[i - 1]; var k1 = _keys[i];
          // Straight line between keys. Unity follows each key's tangents, and a key made from
          // time and value alone has flat tangents, so Unity's curve eases in and out where this
          // one does not.
          return k1.time > k0.time ? k0.value + (k1.value - k0.value) * (time - k0.time) / (k1.time - k0.time) : k1.value;
        }
      }
      return _keys[_keys.Length - 1].value;
    }
  }

  public struct Ray {
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
  }

  public struct Rect {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
  }
}
