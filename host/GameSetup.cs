// The content that the engine's scene and prefab files would hold, in the plainest form: the scene
// "LobbyScene" (EntryPoint with its parts, LobbySceneStarter), the GameUIController prefab with one
// prefab per window, and the inspector data the code reads (item infos, clip pairs, maps). Fields left
// unset get the engine's blank placeholders; only data, prefabs and the layout the code relies on are set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class GameSetup
{
    private static GameUIController _gameUIPrefab;
    private static ItemInfo[] _itemInfos;
    private static List<ClipPair> _clipPairs;

    /// <summary>
    /// Registers every scene; call again after Engine.Reset (it forgets scenes and prefabs).
    /// </summary>
    public static void Register()
    {
        _gameUIPrefab = CreateGameUIPrefab();
        _itemInfos = CreateItemInfos();
        _clipPairs = CreateClipPairs();
        Engine.RegisterScene("LobbyScene", BuildLobbyScene);
        BattleScenes.Register();
    }

    /// <summary>
    /// The splash is made first, so its Start (which hides it) runs before EntryPoint.Start shows it.
    /// </summary>
    private static void BuildLobbyScene()
    {
        var splash = CreateSplash();
        var root = new GameObject("EntryPoint");
        var entryPoint = root.AddComponent<EntryPoint>();
        var clipSource = root.AddComponent<ClipSource>();
        Engine.SetField(clipSource, "_clipPairs", _clipPairs);
        var itemInfoProvider = root.AddComponent<ItemInfoProvider>();
        Engine.SetField(itemInfoProvider, "_itemInfos", _itemInfos);
        splash.transform.SetParent(root.transform);
        Engine.SetField(entryPoint, "_splashScreen", splash);
        Engine.SetField(entryPoint, "_soundSource", root.AddComponent<SoundSource>());
        Engine.SetField(entryPoint, "_clipSource", clipSource);
        Engine.SetField(entryPoint, "_itemInfoProvider", itemInfoProvider);
        Engine.SetField(entryPoint, "_gameUIController", _gameUIPrefab);
        new GameObject("LobbySceneStarter").AddComponent<LobbySceneStarter>();
    }

    /// <summary>
    /// The skip button sits on the splash screen, which carries the animator whose end completes it.
    /// </summary>
    private static SplashScreenController CreateSplash()
    {
        var splash = new GameObject("SplashScreen").AddComponent<SplashScreenController>();
        var screen = Engine.GetField<GameObject>(splash, "_splashScreen");
        var animator = screen.AddComponent<WidgetAnimator>();
        Engine.SetField(animator, "_duration", 3f);
        Engine.SetField(splash, "_splashAnimator", animator);
        MoveUnder(splash, screen.transform, "_skipButton");
        return splash;
    }

    /// <summary>
    /// The loading and confirmation windows are its placeholder children; the other windows are
    /// prefabs that GameUIController instantiates.
    /// </summary>
    private static GameUIController CreateGameUIPrefab()
    {
        var controller = Engine.CreatePrefab("GameUIController").AddComponent<GameUIController>();
        Engine.SetField(controller, "_windowPrefabs", new List<UIWindowBase>
        {
            Window<AuthWindow, AuthLocalization>(),
            Window<RegistrationWindow, RegistrationLocalization>(),
            Window<GameMenuWindow, GameMenuLocalization>(),
            Window<SettingsWindow, SettingsLocalization>(),
            Window<ProfileWindow, ProfileLocalization>(),
            CreateLeaderboardWindow(),
            CreateShopWindow(),
            CreateMagicSchoolWindow(),
            CreateChooseBattleWindow(),
            CreateBuddiesWindow(),
            BattleScenes.CreateBattleWindowPrefab(),
            Window<RateUsWindow, RateUsLocalization>(),
            Window<DevUsWindow, DevUsLocalization>(),
        });
        return controller;
    }

    private static TWindow Window<TWindow, TLocalization>() where TWindow : UIWindowBase where TLocalization : Component
    {
        var prefab = Engine.CreatePrefab(typeof(TWindow).Name);
        var window = prefab.AddComponent<TWindow>();
        prefab.AddComponent<TLocalization>();
        return window;
    }

    private static LeaderboardWindow CreateLeaderboardWindow()
    {
        var window = Window<LeaderboardWindow, LeaderboardLocalization>();
        Engine.SetField(window.GetComponent<LeaderboardLocalization>(), "_noLeadersFound", Engine.GetField<Text>(window, "_noLeadersFound"));
        Engine.SetField(window, "_entryPrefab", Engine.CreatePrefab("LeaderboardEntryView").AddComponent<LeaderboardEntryView>());
        return window;
    }

    /// <summary>
    /// Three gold packs and a page of three looks (ProductPager's page size).
    /// </summary>
    private static ShopWindow CreateShopWindow()
    {
        var window = Window<ShopWindow, ShopLocalization>();
        Engine.SetField(window, "_billingPreviewWidgets", PreviewWidgets(window.transform, "_billingPreviewWidget", 3));
        var scroller = Engine.GetField<ProductScroller>(window, "_productScroller");
        Engine.SetField(scroller, "_previewWidgets", PreviewWidgets(scroller.transform, "_previewWidget", 3));
        return window;
    }

    /// <summary>
    /// Each widget's wrapper is a CanvasGroup on the widget itself, so Hide hides the whole tile.
    /// </summary>
    private static ProductTinyPreviewWidget[] PreviewWidgets(Transform parent, string name, int count)
    {
        return Enumerable.Range(0, count).Select(i =>
        {
            var widget = Engine.CreatePrefab(name + i, parent).AddComponent<ProductTinyPreviewWidget>();
            Engine.SetField(widget, "_wrapper", widget.gameObject.AddComponent<CanvasGroup>());
            return widget;
        }).ToArray();
    }

    private static MagicSchoolWindow CreateMagicSchoolWindow()
    {
        var window = Window<MagicSchoolWindow, MagicSchoolLocalization>();
        var grid = Engine.GetField<MagicGridController>(window, "_magicGridController");
        Engine.SetField(grid, "_magicWidgetPrefab", Engine.CreatePrefab("MagicWidget").AddComponent<MagicWidget>());
        var tooltip = Engine.GetField<MagicTooltip>(window, "_magicToolTip");
        Engine.SetField(tooltip, "_wrapper", tooltip.gameObject.AddComponent<CanvasGroup>());
        Engine.SetField(tooltip, "_topAnchor", window.transform);
        return window;
    }

    private static ChooseBattleWindow CreateChooseBattleWindow()
    {
        var window = Window<ChooseBattleWindow, ChooseBattleLocalization>();
        Engine.SetField(window, "_maps", Enumerable.Range(0, 4).Select(i => new MapData
        {
            Index = i.ToString(),
            Title = "map." + i + ".title",
            Description = "map." + i + ".description",
            Sprite = Picture("map_" + i),
        }).ToArray());
        return window;
    }

    /// <summary>
    /// The invite form (animator and canvas group on one object) holds its field, buttons and labels.
    /// </summary>
    private static BuddiesWindow CreateBuddiesWindow()
    {
        var window = Window<BuddiesWindow, BuddiesWindowLocalization>();
        var form = Engine.CreatePrefab("_inviteForm", window.transform);
        Engine.SetField(window, "_inviteFormAnimator", form.AddComponent<WidgetAnimator>());
        Engine.SetField(window, "_inviteFormGroup", form.AddComponent<CanvasGroup>());
        MoveUnder(window, form.transform, "_inviteField", "_inviteButton", "_closeInviteButton");
        MoveUnder(window.GetComponent<BuddiesWindowLocalization>(), form.transform, "_inviteFormBuddyCodeText",
            "_inviteFormEmptyHolderText", "_inviteFormInviteButtonText", "_inviteFormCloseButtonText");
        Engine.SetField(window, "_buddyElementPrefab", Engine.CreatePrefab("BuddyElement").AddComponent<BuddyElement>());
        return window;
    }

    private static void MoveUnder(Component owner, Transform parent, params string[] fields)
    {
        foreach (var field in fields)
        {
            Engine.GetField<Component>(owner, field).transform.SetParent(parent);
        }
    }

    /// <summary>
    /// An item info for every product id and the placeholder spell. Looks get an avatar prefab and a
    /// creature type; spells their type and level from the id ("soft_magic_fire_01": Fire, level 1).
    /// </summary>
    private static ItemInfo[] CreateItemInfos()
    {
        var products = new ProductProvider();
        var infos = products.GetBillingProducts().Select(product => new ItemInfo
        {
            itemId = product.ProductId,
            itemName = product.Amount.ToString(),
        }).ToList();
        foreach (var id in products.GetSoftProducts().Select(product => product.ProductId).Concat(new[] { MagicInfoHelper.FakeMagicItemId }))
        {
            var info = new ItemInfo { itemId = id, itemName = "" };
            var parts = id.Split('_');
            if (id.StartsWith(AppearenceInfoHelper.AppearencePrefix))
            {
                var name = parts[parts.Length - 1];
                info.itemName = char.ToUpperInvariant(name[0]) + name.Substring(1);
                info.creatureType = id.Contains("skeleton") ? CreatureType.Skeleton
                    : id.Contains("chick") || id.EndsWith("granny") ? CreatureType.Woman : CreatureType.Man;
                info.avatarModel = Engine.CreatePrefab(id).AddComponent<UnitModelController>();
                info.avatarModel.gameObject.AddComponent<UnitFatnessController>();
            }
            else if (id != MagicInfoHelper.FakeMagicItemId)
            {
                info.magicType = (MagicType)Enum.Parse(typeof(MagicType), parts[2], true);
                info.magicLevel = int.Parse(parts[3]);
                info.magicImpact = -(20 + 15 * info.magicLevel);
                info.magicRange = 3 + info.magicLevel;
                info.itemName = info.magicType + " " + (info.magicLevel + 1);
                info.itemDescription = "item." + id + ".description";
            }
            infos.Add(info);
        }
        foreach (var info in infos)
        {
            info.itemDescription = info.itemDescription ?? "";
            info.itemPicture = Picture(info.itemId);
            info.itemPictureLocked = Picture(info.itemId + "_locked");
        }
        return infos.ToArray();
    }

    /// <summary>
    /// A clip for every name the code plays: music per scene, and the effects with their variants
    /// (SoundModifier adds "_00".."_01" to the randomized unit sounds).
    /// </summary>
    private static List<ClipPair> CreateClipPairs()
    {
        var music = new[] { BackgroundMusicController.DefaultMusicClip, "battle_zero", "battle_one", "battle_two", "battle_three" }
            .Select(scene => "background_" + scene);
        var effects = new List<string>
        {
            ClickSounder.ClipName,
            MagicSchoolWindow.ClipName,
            ShopWindow.MoneyChannelName + "_" + ShopWindow.MoneySoundName,
            BattleFinishController.ApplaudChanelName + "_" + BattleFinishController.ApplaudClipName,
            ChatViewSound.ChatNotificationChannelName + "_" + ChatViewSound.MessageAddedClipName,
            WeaponViewSound.WeaponChannelName + "_" + WeaponViewSound.SpawnClipName,
            MonsterKeyViewSound.MonsterChannelName + "_" + MonsterKeyViewSound.SpawnClipName,
        };
        effects.AddRange(new[] { "fire", "water", "wind", "earth", "default" }.Select(magic => MagicReceiver.MagicChannelName + "_" + magic));
        effects.AddRange(Enumerable.Range(0, PiggyRewarder.FragsLimit).Select(i => PiggyRewarder.ClipName + "_" + i));
        effects.AddRange(new[]
        {
            UnitViewSound.SpawnClipName, UnitViewSound.MonsterKeyTakeClipName,
            UnitViewSound.DeathManClipName, UnitViewSound.DeathWomanClipName, UnitViewSound.DeathSkeletonClipName,
            UnitViewSound.RoarManClipName, UnitViewSound.RoarWomanClipName, UnitViewSound.RoarSkeletonClipName,
            UnitViewSound.JumpManClipName, UnitViewSound.JumpWomanClipName, UnitViewSound.JumpSkeletonClipName,
        }.Select(clip => UnitViewSound.PlayerChannelName + "_" + clip));
        foreach (var clip in new[] { UnitViewSound.AttackAirClipName, UnitViewSound.AttackMeatClipName, UnitViewSound.AttackThrowClipName, UnitViewSound.WeaponTakeClipName })
        {
            effects.AddRange(Enumerable.Range(0, UnitViewSound.SoundRandomizationFactor)
                .Select(i => UnitViewSound.PlayerChannelName + "_" + clip + "_" + i.ToString("D2")));
        }
        return music.Select(name => Clip(name, VolumeLayer.Background))
            .Concat(effects.Select(name => Clip(name, VolumeLayer.Effect))).ToList();
    }

    private static ClipPair Clip(string name, VolumeLayer layer)
    {
        var pair = new ClipPair();
        Engine.SetField(pair, "_clipName", name);
        Engine.SetField(pair, "_clipData", new AudioClip { name = name });
        Engine.SetField(pair, "_volumeLayer", layer);
        return pair;
    }

    private static Sprite Picture(string name)
    {
        return new Sprite { name = name };
    }
}
