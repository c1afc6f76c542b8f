// Stand-in for the Unity engine (part 6): art and sound. Nothing is drawn or played; these are blank
// assets and property bags (an AudioClip lasts 1 second, so sound timers run as with real clips).
using System.Collections.Generic;

namespace UnityEngine {
  public class Sprite : Object { }

  public class AudioClip : Object {
    public float length => 1f;
  }

  public class AudioSource : Behaviour {
    public AudioClip clip { get; set; }
    public float volume { get; set; } = 1f;
    public bool loop { get; set; }
    public void Play() { }
    public void Stop() { }
  }

  public class Mesh : Object {
    public int[] triangles { get; set; } = new int[0];
  }

  public class Shader : Object {
    public static Shader Find(string name) => new Shader { name = name };
  }

  public class Material : Object {
    readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
    internal Material() { }
    public Material(Shader shader) { }
    public void SetFloat(string name, float value) => _floats[name] = value;
  }

  public class Renderer : Component {
    public Material[] materials { get; set; } = { new Material() };
    public Material sharedMaterial { get; set; }
  }

  public class MeshRenderer : Renderer { }

  public class MeshFilter : Component {
    public Mesh sharedMesh { get; set; }
  }

  public class ParticleSystem : Component {
    public void Play() { }
    public void Stop() { }
  }
}
