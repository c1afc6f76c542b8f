/*
 * Creates, tracks and removes the unit objects of every player in a battle and routes local input
 * to the local player's unit. Init stores the collaborators and subscribes to input, magic,
 * room-exit and battle events. The players dictionary, keyed by actor id, is the state that
 * handlers read through GetPlayer, and events for actors not in it are ignored. AddPlayer builds a
 * unit from one of two prefabs and pairs it with a label widget from the battle window; for the
 * local player it also retargets the camera. After a list or respawn event, a newly created local
 * unit is pushed to all labels. OnDestroy destroys the units and unsubscribes once Init has run.
 */
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine;

public class PlayersHandler : MonoBehaviour
{
    // Fields
    [SerializeField] private UnitModelBase _unitClonePrefab;
    [SerializeField] private UnitModelBase _unitOriginalPrefab;
    private InputController _inputControllerInstance;
    private MagicController _magicController;
    private CameraController _cameraPositionController;
    private CameraShake _cameraShakeController;
    private int _myUserId;
    private Room _battleRoom;
    private BattleZone _battleZone;
    private BattleWindow _battleWindow;
    private bool _inited;

    /// <summary>
    /// Units by actor id. AddPlayer returns early for a known id, so an id never gets a second
    /// unit.
    /// </summary>
    private readonly Dictionary<int, UnitModelBase> _battlePlayers = new Dictionary<int, UnitModelBase>();
    /// <summary>
    /// Label widgets by actor id, added and removed alongside _battlePlayers.
    /// </summary>
    private readonly Dictionary<int, PlayerVisualInfo> _visualLinks = new Dictionary<int, PlayerVisualInfo>();
    private UnitModelBase _localUserModel;
    /// <summary>
    /// Set when AddPlayer creates a new local unit, and cleared once TryPushLocalUserModel has
    /// handed it to the labels.
    /// </summary>
    private bool _localModelUpdated;

    public const float DefaultHealth = 100f;
    public const float EmotionTime = 3f;

    // Methods
    public void Init(Room battleRoom, BattleZone battleZone, InputController inputControllerInstance, MagicController magicController, CameraController cameraPositionController, CameraShake cameraShakeController, BattleWindow battleWindow)
    {
        _battleRoom = battleRoom;
        _battleZone = battleZone;
        _inputControllerInstance = inputControllerInstance;
        _magicController = magicController;
        _cameraPositionController = cameraPositionController;
        _cameraShakeController = cameraShakeController;
        _battleWindow = battleWindow;
        _myUserId = EntryPoint.Instance.UserModel.Id;
        _inputControllerInstance.DirectionChanged += OnDirectionChanged;
        _inputControllerInstance.ActionPerformed += OnActionPerformed;
        _inputControllerInstance.ThrowPerformed += OnThrowPerformed;
        _inputControllerInstance.EmotionPerformed += OnEmotionPerformed;
        _inputControllerInstance.InteractionPerformed += OnInteractionPerformed;
        _inputControllerInstance.JumpPerformed += OnJumpPerformed;
        _magicController.MagicUsed += OnMagicUsed;
        EntryPoint.Instance.NetworkFacade.UserExitRoom += OnUserExitRoom;
        EventController.Instance.GetEvent<Battle_PlayerLocationChangedEvent>().Subscribe(OnPlayerPositionChanged);
        EventController.Instance.GetEvent<Battle_PlayerHPChangedEvent>().Subscribe(OnPlayerHPChanged);
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Subscribe(OnPlayerDeadReceived);
        EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Subscribe(OnPlayerRespawnReceived);
        EventController.Instance.GetEvent<BattleLocal_PlayerSelfEffectEvent>().Subscribe(OnSelfEffectReceived);
        EventController.Instance.GetEvent<Battle_PlayersListUpdatedEvent>().Subscribe(OnPlayersListReceived);
        EventController.Instance.GetEvent<Battle_WeaponChangeEvent>().Subscribe(OnWeaponChangeReceived);
        EventController.Instance.GetEvent<Battle_PlayerThrowEvent>().Subscribe(OnPlayerThrowReceived);
        EventController.Instance.GetEvent<Battle_MonsterKeyCountDownEvent>().Subscribe(OnMonsterKeyCountDownReceived);
        _inited = true;
    }

    private void OnPlayerThrowReceived(Battle_PlayerThrowEvent data)
    {
        if (!GetPlayer(data.ActorId, out var unitModel)) return;
        // The thrown weapon is the one held; the thrower is left with the weapon info of point 0.
        var weaponInfo = _battleZone.GetWeaponPointById(0).WeaponInfo;
        unitModel.HandleThrow(data.Position, data.Direction, weaponInfo);
    }

    private void OnMonsterKeyCountDownReceived(Battle_MonsterKeyCountDownEvent data)
    {
        // This same event also makes MonsterHandler remove the key object from the scene.
        if (!GetPlayer(data.ActorId, out var unitModel)) return;
        unitModel.HandleMonsterKeyTake();
    }

    private void OnWeaponChangeReceived(Battle_WeaponChangeEvent data)
    {
        if (!GetPlayer(data.ActorId, out var unitModel)) return;
        var weaponInfo = _battleZone.GetWeaponPointById(data.WeaponPointId).WeaponInfo;
        unitModel.HandleWeaponChange(weaponInfo);
    }

    private void OnPlayerRespawnReceived(Battle_PlayerRespawnEvent data)
    {
        // A respawn places the unit at its spawn point with spawn handling. The push then passes a
        // new local unit to every label, if one was made.
        AddPlayer(data.Player, true);
        TryPushLocalUserModel();
    }

    private void TryPushLocalUserModel()
    {
        // Acts only after AddPlayer made a new local unit, so other adds skip the loop over all
        // labels.
        if (!_localModelUpdated) return;
        _localModelUpdated = false;
        // Labels created before the local unit got a null or outdated local model, and they need
        // the current one to draw arrows.
        foreach (var visualLink in _visualLinks)
            visualLink.Value.SetLocalUserModel(_localUserModel);
    }

    private void OnPlayerDeadReceived(Battle_PlayerDeadEvent data)
    {
        // Only the dictionary entries are dropped here; what happens to the unit object is left to
        // HandleDeath.
        RemovePlayer(data.TargetId);
        RemoveVisualLink(data.TargetId);
    }

    private void RemoveVisualLink(int targetId)
    {
        _visualLinks.Remove(targetId);
    }

    private void OnSelfEffectReceived(BattleLocal_PlayerSelfEffectEvent data)
    {
        // The actor id comes from the wrapped parent event.
        var playerId = data.ParentEvent.ActorId;
        if (!GetPlayer(playerId, out var unitModel)) return;
        unitModel.HandlePlayerEffect(data.ParentEvent.Effect);
    }

    private void OnPlayerHPChanged(Battle_PlayerHPChangedEvent data)
    {
        // The camera shake check below runs even when the target is unknown here.
        if (GetPlayer(data.TargetId, out var unitModel))
            unitModel.HandleHPChange(data.Amount);

        HandleCameraShake(data);
    }

    private void HandleCameraShake(Battle_PlayerHPChangedEvent eventData)
    {
        var myUserId = EntryPoint.Instance.UserModel.Id;
        var targetId = eventData.TargetId;
        var myTarget = myUserId == targetId;
        // The camera shakes only for damage to the local player. An Amount of -10 on the own id
        // shakes; +10, or a -10 on another target, does not.
        var isDamage = eventData.Amount < 0f;
        if (myTarget && isDamage) _cameraShakeController.ShakeThat();
    }

    private void OnPlayersListReceived(Battle_PlayersListUpdatedEvent data)
    {
        // List entries are synced rather than spawned. Actors already present are skipped, so a
        // repeated list adds nothing for them.
        foreach (var battlePlayer in data.BattlePlayers)
            AddPlayer(battlePlayer, false);

        TryPushLocalUserModel();
    }

    private void OnPlayerPositionChanged(Battle_PlayerLocationChangedEvent data)
    {
        if (GetPlayer(data.ActorId, out var unitModel))
            unitModel.HandleLocation(data);
    }

    private void OnUserExitRoom(User user, Room room)
    {
        // Exits from other rooms are ignored; rooms are compared by name.
        if (room.Name != _battleRoom.Name) return;
        // The exit event carries a network user, whose id is read from its "data" variable before
        // the unit is removed.
        var userId = GetIdFromUser(user);
        RemovePlayer(userId);
    }

    private void AddPlayer(BattlePlayerData player, bool isRespawn)
    {
        // A known actor is skipped, so a duplicate list entry or respawn keeps the existing unit.
        if (_battlePlayers.ContainsKey(player.ActorId)) return;
        UnitModelBase modelInstance;
        // The local player gets the original prefab and everyone else gets the clone prefab.
        if (player.ActorId == _myUserId)
            modelInstance = Instantiate(_unitOriginalPrefab);
        else
            modelInstance = Instantiate(_unitClonePrefab);
        var viewInstance = modelInstance.GetComponent<UnitViewBase>();
        var viewSoundInstance = modelInstance.GetComponent<UnitViewSound>();
        var visualInstance = _battleWindow.GetPlayerVisualInfo();
        var position = Vector3.zero;
        var rotation = Quaternion.identity;
        // Respawned units and the local player start at the indexed spawn point. Remote units from
        // a list start at the position and rotation in their data.
        if (isRespawn || player.ActorId == _myUserId)
        {
            var spawnPoint = _battleZone.GetSpawnPointByIndex(player.SpawnPointId);
            position = spawnPoint.position;
            rotation = spawnPoint.rotation;
        }
        else
        {
            position = player.Position;
            rotation = player.Rotation;
        }
        var weaponInfo = _battleZone.GetWeaponPointById(player.WeaponPointId).WeaponInfo;
        // The model is initialised before the view, sound and label, which are all given this
        // model to work from.
        modelInstance.Init(player, weaponInfo, position, rotation);
        viewInstance.Init(modelInstance);
        viewSoundInstance.Init(EntryPoint.Instance.SoundManager, modelInstance);
        visualInstance.Init(modelInstance);
        // At this point _localUserModel may be null or, while adding the local player, still the
        // previous unit. TryPushLocalUserModel later brings every label up to date.
        visualInstance.SetLocalUserModel(_localUserModel);
        _visualLinks.Add(player.ActorId, visualInstance);
        _battlePlayers.Add(player.ActorId, modelInstance);
        // Units from respawns, and the local player, get spawn handling; remote units from a list
        // are synced instead.
        if (isRespawn || player.ActorId == _myUserId)
            modelInstance.HandleSpawn();
        else
            modelInstance.HandleSync();
        // The rest runs only for the local player. It moves the camera onto the new unit and marks
        // the model to be pushed to the labels.
        if (player.ActorId != _myUserId) return;
        _cameraPositionController.Deinit();
        _cameraPositionController.Init(modelInstance.transform);
        _localModelUpdated = true;
        _localUserModel = modelInstance;
    }

    private void RemovePlayer(int userId)
    {
        if (!GetPlayer(userId, out var unitModel)) return;
        if (unitModel.UserId == _myUserId)
        {
            _cameraPositionController.Deinit();
            _cameraPositionController.Init(unitModel.transform.position);
        }
        unitModel.HandleDeath();
        _battlePlayers.Remove(userId);
        _visualLinks.Remove(userId);
    }

    private bool GetPlayer(int userId, out UnitModelBase unitModel)
    {
        return _battlePlayers.TryGetValue(userId, out unitModel);
    }

    private int GetIdFromUser(User user)
    {
        // The user's "data" variable is read as an ISFSObject and its "id" integer is taken as the
        // actor id.
        var defaultUserData = (ISFSObject)user.GetVariable("data").Value;
        return defaultUserData.GetInt("id");
    }

    private void OnMagicUsed(string magicId, Vector3 targetPosition)
    {
        // handle self attacks
        if (!GetPlayer(_myUserId, out var unitModel)) return;
        unitModel.MagicAttack(magicId, targetPosition);
    }

    private void OnInteractionPerformed()
    {
        // Each input handler acts only on the local unit and does nothing while that unit is
        // absent, such as between death and respawn.
        if (!GetPlayer(_myUserId, out var unitModel)) return;
        unitModel.Interact();
    }

    private void OnActionPerformed()
    {
        if (!GetPlayer(_myUserId, out var unitModel)) return;
        unitModel.Attack();
    }

    private void OnThrowPerformed()
    {
        if (!GetPlayer(_myUserId, out var unitModel)) return;
        unitModel.Throw();
    }

    private void OnEmotionPerformed()
    {
        if (!GetPlayer(_myUserId, out var unitModel)) return;
        unitModel.Emotion();
    }

    private void OnJumpPerformed()
    {
        if (!GetPlayer(_myUserId, out var unitModel)) return;
        unitModel.Jump();
    }

    private void OnDirectionChanged(Vector3 direction)
    {
        if (!GetPlayer(_myUserId, out var unitModel)) return;
        // The same input direction both turns the unit and moves it.
        unitModel.Rotate(direction);
        unitModel.Move(direction);
    }

    private void OnDestroy()
    {
        if (!_inited) return;
        // The camera is released first. The null check skips units whose objects Unity has already
        // destroyed.
        _cameraPositionController.Deinit();
        foreach (var battlePlayer in _battlePlayers.Values)
            if (battlePlayer != null) Destroy(battlePlayer.gameObject);

        _battlePlayers.Clear();
        _visualLinks.Clear();
        _inputControllerInstance.DirectionChanged -= OnDirectionChanged;
        _inputControllerInstance.ActionPerformed -= OnActionPerformed;
        _inputControllerInstance.ThrowPerformed -= OnThrowPerformed;
        _inputControllerInstance.InteractionPerformed -= OnInteractionPerformed;
        _inputControllerInstance.EmotionPerformed -= OnEmotionPerformed;
        _inputControllerInstance.JumpPerformed -= OnJumpPerformed;
        _magicController.MagicUsed -= OnMagicUsed;
        EntryPoint.Instance.NetworkFacade.UserExitRoom -= OnUserExitRoom;
        EventController.Instance.GetEvent<Battle_PlayerLocationChangedEvent>().Unsubscribe(OnPlayerPositionChanged);
        EventController.Instance.GetEvent<Battle_PlayerHPChangedEvent>().Unsubscribe(OnPlayerHPChanged);
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Unsubscribe(OnPlayerDeadReceived);
        EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Unsubscribe(OnPlayerRespawnReceived);
        EventController.Instance.GetEvent<BattleLocal_PlayerSelfEffectEvent>().Unsubscribe(OnSelfEffectReceived);
        EventController.Instance.GetEvent<Battle_PlayersListUpdatedEvent>().Unsubscribe(OnPlayersListReceived);
        EventController.Instance.GetEvent<Battle_WeaponChangeEvent>().Unsubscribe(OnWeaponChangeReceived);
        EventController.Instance.GetEvent<Battle_PlayerThrowEvent>().Unsubscribe(OnPlayerThrowReceived);
        EventController.Instance.GetEvent<Battle_MonsterKeyCountDownEvent>().Unsubscribe(OnMonsterKeyCountDownReceived);
    }
}
