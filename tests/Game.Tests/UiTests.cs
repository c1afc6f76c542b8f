/*
 * Tests drive the UI layer through an Engine test harness that resets global state, builds
 * prefabs, reads and writes private fields by name, and simulates input and frames with Execute
 * and Step. The window tests build a GameUIController from two window prefabs whose subclasses
 * append lifecycle events to a shared static log, so assertions can check both the order of events
 * and which windows are active. Other tests cover the confirmation dialog's accept and back-key
 * paths, a splash shown before its first frame, localization lookups and money formatting, and
 * clicks on the magic grid.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The UI layer's rules: window changes, the confirmation dialog, localization, the magic grid.</summary>
public class UiTests
{
    /// <summary>
    /// Static, so it is shared by every test; the constructor clears it so each test starts with an
    /// empty log.
    /// </summary>
    static readonly List<string> Log = new List<string>();

    class FirstWindow : UIWindowBase
    {
        protected override void Awake() { base.Awake(); Log.Add(GetType().Name + " awake"); }
        public override void OnShowBegin()
        {
            base.OnShowBegin();
            object mapId;
            // When the key is absent, TryGetValue leaves mapId null, so a window shown without
            // context logs "show " with nothing after it, as the first test expects.
            DataContext.TryGetValue("mapId", out mapId);
            Log.Add(GetType().Name + " show " + mapId);
        }
        public override void OnHideEnd() { base.OnHideEnd(); Log.Add(GetType().Name + " hide"); }
    }

    /// <summary>
    /// It inherits all the logging, and GetType().Name makes its entries read "SecondWindow".
    /// </summary>
    class SecondWindow : FirstWindow { }

    public UiTests()
    {
        Engine.Reset();
        // Out gets a fresh StringWriter so each test has its own output sink.
        Engine.Out = new StringWriter();
        Log.Clear();
    }

    static GameUIController CreateController()
    {
        var prefab = Engine.CreatePrefab("GameUIController").AddComponent<GameUIController>();
        var windows = new List<UIWindowBase>
        {
            Engine.CreatePrefab("First").AddComponent<FirstWindow>(),
            Engine.CreatePrefab("Second").AddComponent<SecondWindow>(),
        };
        // The window list is written into the private field on the prefab before instantiation, so
        // the controller copy built from it has both windows.
        Engine.SetField(prefab, "_windowPrefabs", windows);
        return Object.Instantiate(prefab);
    }

    [Fact]
    public void ChangeWindowHidesTheCurrentWindowAndShowsTheNamedOneWithItsContext()
    {
        CreateController();
        var second = GameUIController.GetWindowInstance("SecondWindow");
        // Both windows log Awake during controller creation, but they stay inactive until one is
        // changed to.
        Assert.Equal(new[] { "FirstWindow awake", "SecondWindow awake" }, Log);
        Assert.False(second.gameObject.activeSelf);

        GameUIController.ChangeWindow("FirstWindow");
        GameUIController.ChangeWindow("SecondWindow", new Dictionary<string, object> { { "mapId", "2" } });

        // GetRange(2, 3) skips the two awake entries; changing to Second hides First before Second
        // is shown with its mapId.
        Assert.Equal(new[] { "FirstWindow show ", "FirstWindow hide", "SecondWindow show 2" }, Log.GetRange(2, 3));
        Assert.False(GameUIController.GetWindowInstance("FirstWindow").gameObject.activeSelf);
        Assert.True(second.gameObject.activeSelf);
    }

    [Fact]
    public void ConfirmationRunsAcceptOnceAndTheBackKeyDeclines()
    {
        var controller = CreateController();
        var dialog = Engine.GetField<ConfirmationWindow>(controller, "_confirmationWindow");
        int accepted = 0, declined = 0;

        GameUIController.ShowConfirmationWindow("window.confirmation.login_error", "No such user", null, () => accepted++);
        Assert.Equal("Login failed", Engine.GetField<Text>(dialog, "_titleText").text);
        Assert.Equal("No such user", Engine.GetField<Text>(dialog, "_messageText").text);
        // With only an accept callback given, the decline button stays hidden.
        Assert.False(Engine.GetField<Button>(dialog, "_declineButton").gameObject.activeSelf);
        Engine.GetField<Button>(dialog, "_acceptButton").onClick.Invoke();
        Engine.GetField<Button>(dialog, "_acceptButton").onClick.Invoke();
        // The second click adds nothing, so accept runs once and the dialog closes.
        Assert.Equal(1, accepted);
        Assert.False(dialog.gameObject.activeSelf);

        GameUIController.ShowConfirmationWindow("window.battle.wanna_quit", "Leave?", null, () => accepted++, () => declined++);
        Engine.Execute("back");
        // Step advances a frame so the queued back key is handled, which runs decline and leaves
        // accept untouched.
        Engine.Step();
        Assert.Equal(1, accepted);
        Assert.Equal(1, declined);
        Assert.False(dialog.gameObject.activeSelf);
    }

    [Fact]
    public void SplashShownBeforeItsControllerStartedStaysShown()
    {
        var splash = new GameObject("Splash").AddComponent<SplashScreenController>();
        splash.GoDiego(() => { });
        // The frame runs after GoDiego has already shown the splash, and the splash must still be
        // active afterwards.
        Engine.Step();
        Assert.True(Engine.GetField<GameObject>(splash, "_splashScreen").activeSelf);
    }

    [Fact]
    public void LocalizationTranslatesKnownKeysAndPassesUnknownTextThrough()
    {
        Assert.Equal("Battle", LocalizationManager.Instance.GetLocalization("window.gamemenu.battle"));
        Assert.Equal("Server is full", LocalizationManager.Instance.GetLocalization("Server is full"));
        // With the true flag, "1250" becomes "1,250 gold", while non-numeric text under the
        // default flag passes through unchanged.
        Assert.Equal("1,250 gold", LocalizationManager.Instance.GetMoneyFormat("1250", true));
        Assert.Equal("100 gold pack", LocalizationManager.Instance.GetMoneyFormat("100 gold pack"));
    }

    [Fact]
    public void MagicGridShowsAnOwnedSpellAsAccessibleAndReRaisesClicks()
    {
        var grid = new GameObject("grid").AddComponent<MagicGridController>();
        Engine.SetField(grid, "_magicWidgetPrefab", Engine.CreatePrefab("MagicWidget").AddComponent<MagicWidget>());
        var owned = new ItemInfo { itemId = "soft_magic_fire_00", itemPicture = new Sprite(), itemPictureLocked = new Sprite() };
        MagicWidget clicked = null;
        grid.Clicked += widget => clicked = widget;

        grid.Init();
        grid.Reload(new Dictionary<MagicType, List<ItemInfo>> { { MagicType.Fire, new List<ItemInfo> { owned } } },
                    new Dictionary<string, int> { { owned.itemId, 1 } });
        // The simulated click on the widget's _button reaches the test's handler through the
        // grid's Clicked event.
        Engine.Execute("click _button");

        Assert.Same(owned, clicked.AssociatedItemInfo);
        Assert.Same(owned.itemPicture, Engine.GetField<Image>(clicked, "_picture").sprite);
    }
}
