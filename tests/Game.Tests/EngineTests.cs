/*
 * Checks the engine behaviour that the game relies on: the order of MonoBehaviour messages,
 * delayed destruction, how Instantiate remaps references, scene loading with DontDestroyOnLoad,
 * and typed clicks on buttons. xUnit builds a new instance for each test, so the constructor
 * resets the engine, routes its output to a fresh writer and zeroes the destroy counter before
 * every test.
 */
#pragma warning disable CS0649 // serialized fields are filled by the engine
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules of the engine stand-in that the game rests on.</summary>
public class EngineTests
{
    class ProbeBase : MonoBehaviour
    {
        public List<string> Calls = new List<string>();
        /// <summary>
        /// This Update is private and declared on the base class. The Update entries in Calls show
        /// that it is still found for the derived Probe.
        /// </summary>
        private void Update() { Calls.Add("Update"); }
    }

    class Probe : ProbeBase
    {
        /// <summary>
        /// Static, so it counts across all probes; the constructor zeroes it for each test.
        /// </summary>
        public static int Destroyed;
        void Awake() { Calls.Add("Awake"); }
        void Start() { Calls.Add("Start"); }
        /// <summary>
        /// Declared so the first test can show that Reset never runs at play time.
        /// </summary>
        void Reset() { Calls.Add("Reset"); }
        void OnDestroy() { Destroyed++; }
    }

    class Row : MonoBehaviour
    {
        [SerializeField] private Text _label;
        /// <summary>
        /// Neither field is set in code. The Instantiate test reads both after CreatePrefab.
        /// </summary>
        [SerializeField] private Sprite _icon;
        public Text Label { get { return _label; } }
        public Sprite Icon { get { return _icon; } }
    }

    class PanelWindow : MonoBehaviour
    {
        [SerializeField] private Button _okButton;
        public Button OkButton { get { return _okButton; } }
    }

    public EngineTests()
    {
        Engine.Reset();
        Engine.Out = new StringWriter();
        Probe.Destroyed = 0;
    }

    [Fact]
    public void StartRunsOnceBeforeTheFirstUpdateAndResetNever()
    {
        var probe = new GameObject("probe").AddComponent<Probe>();
        Engine.Step();
        Engine.Step();
        // Awake runs inside AddComponent, Start runs once before the first Update, and then each
        // Step adds one Update.
        Assert.Equal(new[] { "Awake", "Start", "Update", "Update" }, probe.Calls);
    }

    [Fact]
    public void DestroyedObjectEqualsNullAfterTheFrameAndGetsOneOnDestroy()
    {
        var go = new GameObject("doomed");
        go.AddComponent<Probe>();
        Object.Destroy(go);
        // A second Destroy of the same object still leads to exactly one OnDestroy. The object
        // compares non-null until a frame has passed.
        Object.Destroy(go);
        Assert.True(go != null);
        Engine.Step();
        Engine.Step();
        Assert.True(go == null);
        Assert.Equal(1, Probe.Destroyed);
    }

    [Fact]
    public void InstantiateRemapsReferencesInsideTheTemplateAndSharesOthers()
    {
        var template = Engine.CreatePrefab("Row").AddComponent<Row>();
        var copy = Object.Instantiate(template);
        // The Text reference is remapped to a new child under the copy, while the sprite stays the
        // same instance in both.
        Assert.Same(copy.transform, copy.Label.transform.parent);
        Assert.NotSame(template.Label, copy.Label);
        Assert.Same(template.Icon, copy.Icon);
    }

    [Fact]
    public void LoadSceneKeepsDontDestroyOnLoadRootsAndRaisesSceneLoaded()
    {
        var loaded = new List<string>();
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        Engine.RegisterScene("Arena", () => new GameObject("thing").AddComponent<Probe>());
        SceneManager.LoadScene("Arena");
        Engine.Step();
        var kept = new GameObject("kept");
        // kept is created after the first load, so only DontDestroyOnLoad lets it survive the
        // second load. That load destroys the first probe (counted once) and builds a new one.
        Object.DontDestroyOnLoad(kept);
        var first = Object.FindObjectOfType<Probe>();
        SceneManager.LoadScene("Arena");
        Engine.Step();
        Assert.True(first == null);
        Assert.Equal(1, Probe.Destroyed);
        Assert.True(kept != null);
        Assert.True(Object.FindObjectOfType<Probe>() != null);
        Assert.Equal(new[] { "Arena", "Arena" }, loaded);
    }

    [Fact]
    public void ClickOnANonInteractableButtonDoesNothing()
    {
        var window = new GameObject("Panel").AddComponent<PanelWindow>();
        var clicks = 0;
        window.OkButton.onClick.AddListener(() => clicks++);
        window.OkButton.interactable = false;
        // The button is addressed by field name alone. With interactable off, the listener does
        // not run.
        Engine.Execute("click _okButton");
        Assert.Equal(0, clicks);
    }

    [Fact]
    public void TypedClickReachesTheButtonListeners()
    {
        var window = new GameObject("Panel").AddComponent<PanelWindow>();
        var clicks = 0;
        window.OkButton.onClick.AddListener(() => clicks++);
        // A path made of the component's type name and the field name also reaches the button.
        Engine.Execute("click PanelWindow/_okButton");
        Assert.Equal(1, clicks);
    }
}
