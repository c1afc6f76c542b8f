// The battle scenes ("BattleZero".."BattleThree") and the BattleWindow prefab, in the plainest form:
// what the engine's scene and prefab files would hold. Art is blank; only what the code reads is set,
// the rest are the engine's blank placeholders (a child named after the field).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers the four battle scenes (one layout: a 40x40 ground, since a throw flies about 12 units;
/// 4 spawn points; weapon point 0 for bare hands plus 3 weapons; 2 monster key points) and builds the
/// BattleWindow prefab.
/// </summary>
public static class BattleScenes
{
    /// <summary>The tag of the ground, which MagicNavigator aims at.</summary>
    const string GroundTag = "Ground";
    /// <summary>The emoji ids: the names of EmojiDataHolder's sprites and the ids of the emoji buttons.</summary>
    static readonly string[] EmojiIds = { "smile", "laugh", "angry", "cry" };

    public static void Register()
    {
        // One model template per WeaponType, indexed by its value (UnitViewBase._weapons).
        var weaponModels = Enum.GetValues(typeof(WeaponType)).Cast<WeaponType>().Select(type => Engine.CreatePrefab("weapon_" + type)).ToArray();
        var thrown = Prefab<ThrownWeapon>("ThrownWeapon");
        AddTrigger(thrown.gameObject, 0.3f);
        Engine.SetField(thrown, "_rigidBody", thrown.gameObject.AddComponent<Rigidbody>());
        var original = CreateUnitPrefab<UnitModelOriginal>("UnitOriginal", weaponModels, thrown);
        var clone = CreateUnitPrefab<UnitModelClone>("UnitClone", weaponModels, thrown);

        var weapon = Prefab<WeaponModelBase>("Weapon");
        AddTrigger(weapon.gameObject, 1f);
        var weaponView = weapon.gameObject.AddComponent<WeaponViewBase>();
        foreach (var type in Enum.GetValues(typeof(WeaponType)).Cast<WeaponType>().Where(type => type > WeaponType.NonCombat))
            Engine.SetField(weaponView, "_weapon" + type + "Model", weaponModels[(int)type]);
        weapon.gameObject.AddComponent<WeaponViewSound>();
        weapon.gameObject.AddComponent<WeaponTrigger>();

        var key = Prefab<MonsterKeyModelBase>("MonsterKey");
        AddTrigger(key.gameObject, 1f);
        key.gameObject.AddComponent<MonsterKeyViewBase>();
        key.gameObject.AddComponent<MonsterKeyViewSound>();
        key.gameObject.AddComponent<MonsterKeyTrigger>();

        var fx = Prefab<FXParticleSystem>("FX");
        foreach (var scene in new[] { "BattleZero", "BattleOne", "BattleTwo", "BattleThree" })
            Engine.RegisterScene(scene, () => BuildBattleScene(original, clone, weapon, key, fx));
    }

    static void BuildBattleScene(UnitModelBase original, UnitModelBase clone, WeaponModelBase weapon, MonsterKeyModelBase key, FXWrapper fx)
    {
        var ground = Node("Ground", null, new Vector3(0f, -0.5f, 0f));
        ground.layer = LayerMask.NameToLayer(GameConstants.EnvironmentLayer);
        ground.tag = GroundTag;
        ground.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);

        // The controller moves the rig, the shake moves the wrapper under it, the camera sits in that.
        var rig = Node("CameraRig", null, new Vector3(0f, 10f, -10f));
        rig.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
        var shaker = Node("CameraShake", rig.transform, Vector3.zero);
        Node("Main Camera", shaker.transform, Vector3.zero).AddComponent<Camera>().gameObject.tag = "MainCamera";
        var cameraController = rig.AddComponent<CameraController>();
        Engine.SetField(cameraController, "_cameraWrapper", rig.transform);
        var cameraShake = rig.AddComponent<CameraShake>();
        Engine.SetField(cameraShake, "_cameraWrapper", shaker.transform);

        var zone = Node("BattleZone", null, Vector3.zero).AddComponent<BattleZone>();
        var spawnPoints = Enumerable.Range(0, 4).Select(i => Node("SpawnPoint" + i, zone.transform, new Vector3(i % 2 == 0 ? -6f : 6f, 1f, i < 2 ? -6f : 6f)).transform).ToList();
        // Point 0 (bare hands) is last, so a pickup wrongly made there fails after the others.
        var weaponPoints = new List<WeaponPoint> {
            AddWeaponPoint(zone, 1, WeaponType.HomeAxe, -20f, 2f, 1.5f, new Vector3(0f, 0.5f, -4f)),
            AddWeaponPoint(zone, 2, WeaponType.HandSword, -25f, 2.5f, 1.2f, new Vector3(-4f, 0.5f, 0f)),
            AddWeaponPoint(zone, 3, WeaponType.GoldSword, -35f, 2.5f, 1f, new Vector3(4f, 0.5f, 0f)),
            AddWeaponPoint(zone, 0, WeaponType.Empty, -10f, 1.5f, 2f, Vector3.zero),
        };
        var keyPoints = Enumerable.Range(0, 2).Select(i => {
            var point = Node("MonsterKeyPoint" + i, zone.transform, i == 0 ? new Vector3(-3f, 0f, 3f) : new Vector3(3f, 0f, -3f)).AddComponent<MonsterKeyPoint>();
            Engine.SetField(point, "_id", i);
            return point;
        }).ToList();
        Engine.SetField(zone, "_spawnPoints", spawnPoints);
        Engine.SetField(zone, "_weaponPoints", weaponPoints);
        Engine.SetField(zone, "_monsterPoints", keyPoints);

        // One pool per effect name: player and weapon spawns, and one per magic item (MagicReceiver).
        var collector = Node("FXPoolCollector", null, Vector3.zero).AddComponent<FXPoolCollector>();
        var magicIds = new ProductProvider().GetSoftProducts().Select(product => product.ProductId).Where(id => id.StartsWith(MagicInfoHelper.MagicPrefix));
        var pools = new[] { "fx_player_spawn", "fx_weapon_low_spawn", "fx_weapon_medium_spawn", "fx_weapon_high_spawn" }.Concat(magicIds).Select(name => {
            var pool = Node(name, collector.transform, Vector3.zero).AddComponent<FXPool>();
            Engine.SetField(pool, "_spawnName", name);
            Engine.SetField(pool, "_prefab", fx);
            Engine.SetField(pool, "_quantity", 2);
            return pool;
        }).ToList();
        Engine.SetField(collector, "_fxPools", pools);

        // Made last, so the starter's Awake (which starts the match) runs after the rest woke.
        var battle = Node("BattleSceneStarter", null, Vector3.zero);
        var players = battle.AddComponent<PlayersHandler>();
        Engine.SetField(players, "_unitOriginalPrefab", original);
        Engine.SetField(players, "_unitClonePrefab", clone);
        var weapons = battle.AddComponent<WeaponsHandler>();
        Engine.SetField(weapons, "_weaponPrefab", weapon);
        var monsters = battle.AddComponent<MonsterHandler>();
        Engine.SetField(monsters, "_monsterKeyPrefab", key);
        var starter = battle.AddComponent<BattleSceneStarter>();
        Engine.SetField(starter, "_playersHandler", players);
        Engine.SetField(starter, "_weaponsHandler", weapons);
        Engine.SetField(starter, "_monsterHandler", monsters);
        Engine.SetField(starter, "_cameraPositionController", cameraController);
        Engine.SetField(starter, "_cameraShakeController", cameraShake);
        Engine.SetField(starter, "_battleZone", zone);
    }

    /// <summary>
    /// The window with its controllers. The engine's placeholders stand in for plain buttons, texts and
    /// sub-controllers; set here are prefabs, data, and references that must be the same object.
    /// </summary>
    public static BattleWindow CreateBattleWindowPrefab()
    {
        var window = Prefab<BattleWindow>("BattleWindow");
        var info = Prefab<PlayerVisualInfo>("PlayerVisualInfo");
        var mainGroup = Field<CanvasGroup>(info, "_mainGroup").transform;
        foreach (var field in new[] { "_healthBar", "_healthFill", "_nickText", "_rageText" })
            Field<Component>(info, field).transform.SetParent(mainGroup);
        Engine.SetField(info, "_emojiAnimator", Field<Image>(info, "_emojiPicture").gameObject.AddComponent<WidgetAnimator>());
        Engine.SetField(window, "_playerVisualInfoPrefab", info);

        // The areas move and listen to the input controller's own controls.
        var input = Field<InputController>(window, "_inputControllerInstance");
        var direction = Field<DirectionController>(input, "_directionController");
        var directionArea = Field<DirectionControllerArea>(input, "_directionControllerArea");
        Engine.SetField(directionArea, "_directionController", direction);
        Engine.SetField(directionArea, "_directionControllerTransform", direction.transform);
        var actionArea = Field<ActionControllerArea>(input, "_actionControllerArea");
        foreach (var control in new[] { "_interactionController", "_throwController", "_emotionController", "_jumpController" })
            Engine.SetField(actionArea, control + "Transform", Field<ActionController>(input, control).transform);

        var magic = Field<MagicController>(window, "_magicController");
        var activator = Field<MagicActivatorView>(magic, "_magicActivator");
        Engine.SetField(magic, "_magicActivatorAnimator", activator.gameObject.AddComponent<WidgetAnimator>());
        Engine.SetField(magic, "_magicAbortAnimator", Field<Button>(magic, "_abortMagicButton").gameObject.AddComponent<WidgetAnimator>());
        Engine.SetField(Field<MagicNavigator>(magic, "_magicNavigator"), "_targetTag", GroundTag);
        Engine.SetField(activator, "_magicActiveWidgets", Enum.GetValues(typeof(MagicType)).Cast<MagicType>().Select(type => {
            var widget = Part<MagicActivatorWidget>(activator, "magic_" + type.ToString().ToLower());
            Engine.SetField(widget, "_magicType", type);
            return widget;
        }).ToList());

        var chat = Field<ChatController>(window, "_chatControllerInstance");
        chat.gameObject.AddComponent<WidgetAnimator>();
        var chatView = Field<ChatView>(chat, "_chatViewInstance");
        Engine.SetField(chatView, "_parentController", chat);
        Engine.SetField(chatView, "_chatMessagePrefab", Prefab<ChatMessage>("ChatMessage"));

        var emoji = Field<EmojiController>(window, "_emojiController");
        var sender = Field<EmojiSenderView>(emoji, "_emojiSenderView");
        Field<Button>(emoji, "_hideEmojiButton").transform.SetParent(sender.transform);
        Engine.SetField(emoji, "_emojiPanelAnimator", sender.gameObject.AddComponent<WidgetAnimator>());
        Engine.SetField(emoji, "_emojiButtonAnimator", Field<Button>(emoji, "_showEmojiButton").gameObject.AddComponent<WidgetAnimator>());
        Engine.SetField(Field<EmojiDataHolder>(emoji, "_emojiDataHolder"), "emojiSprites", EmojiIds.Select(id => new Sprite { name = id }).ToArray());
        Engine.SetField(sender, "_emojiWidgets", EmojiIds.Select(id => {
            var widget = Part<EmojiActivatorWidget>(sender, "emoji_" + id);
            Engine.SetField(widget, "_emojiId", id);
            return widget;
        }).ToArray());

        Engine.SetField(Field<EmojiReceiverView>(emoji, "_emojiReceiverView"), "_emojiRecordWidgetPrefab", Prefab<EmojiRecordWidget>("EmojiRecord"));

        var journalView = Field<JournalView>(Field<JournalController>(window, "_journalController"), "_journalViewInstance");
        Engine.SetField(journalView, "_journalRecordPrefab", Prefab<JournalRecord>("JournalRecord"));

        // The table is shown while the stat button is held: its animator is on the view.
        var stat = Field<StatController>(window, "_statController");
        var statView = Field<StatView>(stat, "_statView");
        Engine.SetField(stat, "_widgetAnimator", statView.gameObject.AddComponent<WidgetAnimator>());
        Engine.SetField(statView, "_statItemPrefab", Prefab<StatItem>("StatItem"));

        var finish = Field<BattleFinishController>(window, "_battleFinishController");
        var finishView = Field<BattleFinishView>(finish, "_view");
        Engine.SetField(finish, "_widgetAnimator", finishView.gameObject.AddComponent<WidgetAnimator>());

        var piggy = Field<PiggyRewarder>(window, "_piggyRewarder");
        Field<Text>(piggy, "_rewardText").transform.SetParent(Field<CanvasGroup>(piggy, "_activeGroup").transform);

        // The labels sit in the panels they name, so they show with them.
        var labels = window.gameObject.AddComponent<BattleLocalization>();
        foreach (var (field, panel) in new (string, Component)[] { ("_nickText", statView), ("_killsText", statView), ("_deathText", statView),
            ("_chatHint", chatView), ("_sendText", chatView), ("_winnerText", finishView), ("_exitText", finishView) })
            Field<Text>(labels, field).transform.SetParent(panel.transform);
        return window;
    }

    static UnitModelBase CreateUnitPrefab<T>(string name, GameObject[] weaponModels, ThrownWeapon thrown) where T : UnitModelBase
    {
        var model = Prefab<T>(name);
        // Only the local fighter walks; the clone is placed from network updates.
        if (model is UnitModelOriginal) model.gameObject.AddComponent<CharacterController>();
        Engine.SetField(model, "_collider", model.gameObject.AddComponent<CapsuleCollider>());
        var view = model.gameObject.AddComponent<UnitViewBase>();
        Engine.SetField(view, "_weapons", weaponModels);
        Engine.SetField(view, "_thrownWeaponPrefab", thrown);
        Engine.SetField(view, "_monsterKeyPointer", Engine.CreatePrefab("MonsterKeyPointer"));
        model.gameObject.AddComponent<UnitViewSound>();
        return model;
    }

    static WeaponPoint AddWeaponPoint(BattleZone zone, int id, WeaponType type, float damage, float range, float rate, Vector3 position)
    {
        var point = Node("WeaponPoint" + id, zone.transform, position).AddComponent<WeaponPoint>();
        Engine.SetField(point, "_id", id);
        Engine.SetField(point.WeaponInfo, "_type", type);
        Engine.SetField(point.WeaponInfo, "_damage", damage);
        Engine.SetField(point.WeaponInfo, "_range", range);
        Engine.SetField(point.WeaponInfo, "_rate", rate);
        return point;
    }

    static void AddTrigger(GameObject owner, float radius)
    {
        var trigger = owner.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = radius;
    }

    /// <summary>A scene object at a local position under the parent (null: a root).</summary>
    static GameObject Node(string name, Transform parent, Vector3 localPosition)
    {
        var node = new GameObject(name);
        if (parent != null) node.transform.SetParent(parent);
        node.transform.localPosition = localPosition;
        node.transform.localRotation = Quaternion.identity;
        return node;
    }

    static T Prefab<T>(string name) where T : Component => Engine.CreatePrefab(name).AddComponent<T>();

    /// <summary>A template child of a prefab, carrying T.</summary>
    static T Part<T>(Component parent, string name) where T : Component => Engine.CreatePrefab(name, parent.transform).AddComponent<T>();

    static T Field<T>(object owner, string field) => Engine.GetField<T>(owner, field);
}
