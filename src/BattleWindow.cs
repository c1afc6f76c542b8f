/*
 * Hosts the battle screen. Each time it is shown it builds the battle's widgets and controllers
 * around one network facade, the room from its DataContext and a fresh StatModel. It tears them
 * down only after the server confirms the player left the room. Leaving goes through a
 * confirmation that quotes the money earned from kills, or is forced by the finish panel; either
 * way the player's kills are recorded before teardown and passed to the lobby scene. Button
 * listeners last for the object's lifetime, while battle state lasts from Init to DeInit.
 */
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleWindow : UIWindowBase
{
    public const string WindowName = "BattleWindow";

    [Header("Prefabs")]
    [SerializeField]
    private PlayerVisualInfo _playerVisualInfoPrefab = null;
    [Header("Instances")]
    [SerializeField]
    private Notification _chatNotification = null;
    [SerializeField]
    private InputController _inputControllerInstance = null;
    [SerializeField]
    private MagicController _magicController = null;
    [SerializeField]
    private ChatController _chatControllerInstance = null;
    [SerializeField]
    private EmojiController _emojiController = null;
    [SerializeField]
    private JournalController _journalController = null;
    [SerializeField]
    private StatController _statController = null;
    [SerializeField]
    private HitVisualizer _hitVisualizer = null;
    [SerializeField]
    private MonsterInfoWidget _monsterInfoWidget = null;
    [SerializeField]
    private BattleFinishController _battleFinishController = null;
    [SerializeField]
    private WalletWidget _walletWidget = null;
    [SerializeField]
    private PiggyRewarder _piggyRewarder = null;

    [Header("Anchors")]
    [SerializeField]
    private Transform _infoAnchor = null;

    [Header("Buttons")]
    [SerializeField]
    private Button _chatButton = null;
    [SerializeField]
    private AdvancedButton _statButton = null;
    [SerializeField]
    private Button _leaveBattle = null;
    [SerializeField]
    private Button _zoomButton = null;

    /// <summary>
    /// Pool for the per-player overlays handed out by GetPlayerVisualInfo; it is created in Init
    /// and disposed in DeInit.
    /// </summary>
    private ObjectPool _visualPlayerInfoPool = null;
    private NetworkFacade _connection = null;
    private Room _battleRoom = null;
    private Camera _actorCamera = null;
    private MagicReceiver _magicReceiver = null;
    /// <summary>
    /// The local user's kills, captured in InternalBattleLeave and sent to the lobby as the "kills"
    /// context value.
    /// </summary>
    private int _userFinalKills = 0;

    public MagicController MagicController
    {
        get { return _magicController; }
    }

    public InputController InputController
    {
        get { return _inputControllerInstance; }
    }

    protected override void Awake()
    {
        base.Awake();
        _chatButton.onClick.AddListener(ChatButtonHandler);
        // The stat table shows only while this button is held: Press shows it and Release hides
        // it.
        _statButton.Press += OnStatButtonPressed;
        _statButton.Release += OnStatButtonReleased;
        _leaveBattle.onClick.AddListener(LeaveBattleButtonHandler);
        _zoomButton.onClick.AddListener(ZoomButtonHandler);
    }

    private void ZoomButtonHandler()
    {
        // Zoom is not handled here; the command is published to whatever subscribes to it.
        var command = new BattleLocal_ChangeZoomCommand();
        EventController.Instance.GetEvent<BattleLocal_ChangeZoomCommand>().Publish(command);
    }

    private void OnStatButtonReleased()
    {
        _statController.HideStat(false);
    }

    private void OnStatButtonPressed()
    {
        _statController.ShowStat();
    }

    private void ChatButtonHandler()
    {
        _chatControllerInstance.Show();
    }

    private void LeaveBattleButtonHandler()
    {
        // Kills are looked up by the signed-in user's Id, and GetMoneyFormat of that count fills
        // the quit prompt's format string. For example, 3 kills gives GetMoneyFormat("3") as
        // argument {0}.
        int kills = _statController.GetKills(EntryPoint.Instance.UserModel.Id);

        string message = "window.battle.wanna_quit_message";
        string localizationSource = LocalizationManager.Instance.GetLocalization(message);
        string moneyMessage = string.Format(localizationSource, LocalizationManager.Instance.GetMoneyFormat(kills.ToString()));
        // InternalBattleLeave is passed to the dialog as one callback and an empty lambda as the
        // other, so the player stays in the battle unless InternalBattleLeave runs.
        GameUIController.ShowConfirmationWindow(
            "window.battle.wanna_quit",
            moneyMessage,
            null,
            InternalBattleLeave,
            () => { }
        );

    }

    public void LeaveBattleForce()
    {
        InternalBattleLeave();
    }

    private void InternalBattleLeave()
    {
        GameUIController.ShowLoadingWindow();
        // Read before leaving, because the stat controller is deinitialized in OnLeaveRoomSuccess
        // after the room leave completes.
        _userFinalKills = _statController.GetKills(EntryPoint.Instance.UserModel.Id);
        // If leaving the room fails, the loading window is hidden, so the player can try again.
        _connection.LeaveRoom(_battleRoom.Name).Done(OnLeaveRoomSuccess, exception => GameUIController.HideLoadingWindow());
    }

    private void OnLeaveRoomSuccess()
    {
        // The lobby scene receives these two entries as its context, built from the kill count
        // captured before teardown.
        var lobbyContext = new Dictionary<string, object>();
        lobbyContext.Add("returnFromBattle", true);
        lobbyContext.Add("kills", _userFinalKills);
        // Teardown runs before the scene change so subscriptions and pooled overlays are released
        // before the lobby loads.
        DeInit();
        EntryPoint.Instance.GameSceneManager.ChangeScene(GameSceneType.Lobby, lobbyContext);
    }

    public PlayerVisualInfo GetPlayerVisualInfo()
    {
        // Each overlay is re-parented to the anchor and its local transform reset, so new and
        // reused instances both sit at the anchor with unit scale.
        PlayerVisualInfo playerVisualInfo = _visualPlayerInfoPool.Spawn(_playerVisualInfoPrefab.gameObject).GetComponent<PlayerVisualInfo>();
        playerVisualInfo.transform.SetParent(_infoAnchor);
        playerVisualInfo.transform.localPosition = Vector3.zero;
        playerVisualInfo.transform.localRotation = Quaternion.identity;
        playerVisualInfo.transform.localScale = Vector3.one;
        return playerVisualInfo;
    }

    public override void OnShowBegin()
    {
        base.OnShowBegin();
        // Battle state is built on each show and torn down only in OnLeaveRoomSuccess.
        Init();
    }

    public override void OnHideEnd()
    {
        base.OnHideEnd();
    }

    private void OnChatHidden()
    {
        _chatNotification.HideNotification();
    }

    private void OnMessageAdded(int actorId, string modelId, string nick, string message)
    {
        _chatNotification.ShowNotification();
    }

    private void Init()
    {
        _connection = EntryPoint.Instance.NetworkFacade;
        _visualPlayerInfoPool = new ObjectPool();
        _actorCamera = Camera.main;
        // The opener must pass the joined Room under the "battleRoom" key; its Name is used when
        // leaving.
        _battleRoom = (Room)DataContext["battleRoom"];

        _chatControllerInstance.Init(_connection);
        _emojiController.Init(_connection);
        _inputControllerInstance.Init();
        // Subscribed before Hide(true) so the first hide also raises ChatHidden and clears the
        // chat notification.
        _chatControllerInstance.ChatHidden += OnChatHidden;
        _chatControllerInstance.MessageAdded += OnMessageAdded;
        _chatControllerInstance.Hide(true);
        _chatNotification.HideNotification();
        _journalController.Init();
        // One StatModel is shared by the stat table, the wallet widget and the finish panel, so
        // all three read the same per-battle statistics.
        StatModel statModel = new StatModel();
        _statController.Init(statModel);
        _walletWidget.Init(statModel);
        _statController.HideStat(true);
        _battleFinishController.Init(this, statModel);
        _hitVisualizer.Init();
        _monsterInfoWidget.Init();
        _piggyRewarder.Init();
        _magicController.Init(_actorCamera);
        _magicReceiver = new MagicReceiver();

        GameUIController.HideLoadingWindow();
    }

    private void DeInit()
    {
        // Each child of the anchor is expected to carry a PlayerVisualInfo from
        // GetPlayerVisualInfo; each is deinitialized and recycled before the pool is disposed.
        foreach (Transform child in _infoAnchor)
        {
            PlayerVisualInfo visualInfo = child.GetComponent<PlayerVisualInfo>();
            visualInfo.Deinit();
            visualInfo.gameObject.Recycle();
        }
        _visualPlayerInfoPool.Dispose();

        _chatControllerInstance.ChatHidden -= OnChatHidden;
        _chatControllerInstance.MessageAdded -= OnMessageAdded;
        _chatControllerInstance.DeInit();
        _emojiController.DeInit();
        _inputControllerInstance.DeInit();
        _journalController.DeInit();
        _statController.DeInit();
        _walletWidget.DeInit();
        _battleFinishController.Deinit();
        _hitVisualizer.DeInit();
        _monsterInfoWidget.DeInit();
        _piggyRewarder.DeInit();
        _magicController.DeInit();
        _magicReceiver.Dispose();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _chatButton.onClick.RemoveListener(ChatButtonHandler);
        _statButton.Press -= OnStatButtonPressed;
        _statButton.Release -= OnStatButtonReleased;
        _leaveBattle.onClick.RemoveListener(LeaveBattleButtonHandler);
        _zoomButton.onClick.RemoveListener(ZoomButtonHandler);
    }
}
