/*
 * Bootstraps the game as a persistent singleton. Awake builds every shared service in dependency
 * order and exposes them through Instance. Start plays the splash screen, then loads the stored
 * user model and either logs in with saved credentials or opens the auth window. After login,
 * billing and the leaderboard are set up before the game menu opens. Update advances the network
 * layer and timers each frame, and OnDestroy tears the services down.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Requests;
using UnityEngine;
using Newtonsoft.Json;
using RSG;
using Sfs2X.Entities.Data;


public class EntryPoint : MonoBehaviour {
  public static EntryPoint Instance { get; private set; }
  
  public NetworkFacade NetworkFacade { get; private set; }
  
  public NetworkCommandChain NetworkCommandChain { get; private set; }
  
  public BTOUserModel UserModel { get; private set; }
  
  public IItemInfoProvider ItemInfoProvider { get { return _itemInfoProvider; } }
  
  public ILeaderboardService LeaderboardService { get; private set; }

  public ISocialReminder RateUs { get; private set; }
  
  public ISocialReminder DevUs { get; private set; }
  
  public IMatchMaker MatchMaker { get; private set; }
  
  public ISoundManager SoundManager { get; private set; }
  
  public ITimerManager TimerManager { get; private set; }
  
  public IStoreFront StoreFront { get; private set; }
  
  public GameSceneManager GameSceneManager { get; private set; }
  
  public MagicBroker MagicBroker { get; private set; }

  public BackgroundMusicController BackgroundMusicController { get; private set; }

  public TextTrimmer Trimmer { get; private set; }
  public SimpleRoomResolver RoomNameResolver { get; private set; }

  [SerializeField]
  private SplashScreenController _splashScreen;
  
  [SerializeField]
  private SoundSource _soundSource;
  
  [SerializeField]
  private ClipSource _clipSource;
  
  [SerializeField]
  private GameUIController _gameUIController;
  
  [SerializeField]
  private ItemInfoProvider _itemInfoProvider;

  private NetworkEventDispatcher _networkDispatcher;

  private BuddyFightMatcher _buddyFightMatcher;
  
  /// <summary>
  /// Set only after InitMainComponents completes. OnDestroy checks it, so a duplicate instance,
  /// destroyed before building anything, does not dispose services it never created.
  /// </summary>
  private bool _inited;
  private BillingExecutor _storeExecutor;
  private BillingPersister _storePersister;
  private BillingManager _billingManager;
  
  void Awake() {      
    InitMainComponents();     
  }
 

  

  void Start() {
    ShowSplashScreen(LoadGame);  
  }

  private void InitMainComponents(){
    // A second EntryPoint destroys its own game object and stops, leaving the first instance and
    // its services in place.
    if (Instance != null) {
      Destroy(gameObject);
      return;
    }
    
    Instance = this;
    
    Screen.sleepTimeout = SleepTimeout.NeverSleep;

    Application.targetFrameRate = 30;
    
    // The UI controller prefab is instantiated as a child of this object, so DontDestroyOnLoad
    // below keeps it alive across scene changes too.
    var gameUIController = Instantiate<GameUIController>(
      _gameUIController, 
      gameObject.transform
    );
    
    gameUIController.name = "GameUIController";
    this.TimerManager = new TimerManager();
    this.Trimmer = new TextTrimmer();
    
    this.GameSceneManager = new GameSceneManager();
    
    this.NetworkFacade = new NetworkFacade();
    // The facade is configured before any consumer is built. The command chain, match maker, event
    // dispatcher, billing persister and buddy fight matcher all receive this instance.
    this.InitNetworkFacade();
    this.NetworkCommandChain = new NetworkCommandChain(this.NetworkFacade);
    this.InitMatchMaker(this.NetworkFacade);
    
    this._networkDispatcher = new NetworkEventDispatcher(this.NetworkFacade);
    
    this.InitStoreManager(this.NetworkFacade);
    // MagicBroker takes StoreFront, so InitStoreManager must run before it.
    this.MagicBroker = new MagicBroker(this.StoreFront);
    
    // The sound manager takes TimerManager, and the music controller below takes the sound
    // manager, so this order must hold.
    this.InitSoundManager();
    
    this.BackgroundMusicController = new BackgroundMusicController();
    this.BackgroundMusicController.Init(this.SoundManager);
    
    this.RateUs = new RateUs(GameConstants.RateUsUrl);
    this.DevUs = new DevUs(GameConstants.DevUsUrl);
    
    this._buddyFightMatcher = new BuddyFightMatcher(this.GameSceneManager, this.NetworkFacade);
    this._buddyFightMatcher.Init();
    
    this.LeaderboardService = new LeaderboardService(GameConstants.TitleId);
    
    // Keeps this object, the owner of every service, across scene loads. Later scenes reach the
    // services through Instance.
    DontDestroyOnLoad(gameObject);
    
    this._inited = true;
  }
  
  private void ShowSplashScreen(Action onComplete) {
        
    // onComplete runs once, when the splash animation finishes or is skipped.
    _splashScreen.GoDiego(onComplete);  
    
  }   
  
  private void LoadGame() {        
          
    // The model loads with a callback, and OnUserModelLoaded runs when loading finishes. The
    // loading window shown next stays up in the meantime.
    this.UserModel = new BTOUserModel(BTOUserModel.UserModelFullPath, OnUserModelLoaded);    
    
    GameUIController.ShowLoadingWindow(null);
    
  }

  private void InitNetworkFacade() {
    var buddyProperties = new List<string>(){
      "location"
    };
    
    var networkConfig = new NetworkParams(
      GameConstants.PROD_HOST,
      GameConstants.PROD_PORT,
      GameConstants.Connection_ExtensionId,
      GameConstants.Connection_ExtensionClass,
      GameConstants.Connection_RoomGroupId,
      GameConstants.Connection_GameZoneName,
      GameConstants.Connection_RegistrationZoneName,
      GameConstants.Connection_RoomMemberCount,
      buddyProperties
    );
    
    this.NetworkFacade.Init(networkConfig);    
  }
 
  private void InitSoundManager() {
    
    this.SoundManager = new SoundManager(_soundSource, _clipSource, TimerManager);
    
    // Saved volume levels come from PlayerPrefs. When no value is stored, the settings window
    // defaults are used.
    var bgLevel = UnityEngine.PlayerPrefs.GetFloat(SettingsWindow.BGLevelPackingKey, SettingsWindow.DefaultBGLevel);
    var fxLevel = UnityEngine.PlayerPrefs.GetFloat(SettingsWindow.FXLevelPackingKey, SettingsWindow.DefaultFXLevel);

    this.SoundManager.SetVolume(VolumeLayer.Background, bgLevel);
    this.SoundManager.SetVolume(VolumeLayer.Effect, fxLevel);
  }

  private void InitMatchMaker(NetworkFacade connection) {
    RoomNameResolver = new SimpleRoomResolver();
    IRoomFinder finder = new SimpleRoomFinder(RoomNameResolver);
    IRoomProvider roomProvider = new SimpleRoomProvider(connection);
    this.MatchMaker = new SimpleMatchMaker(finder, RoomNameResolver, roomProvider);
  }
  
      
  private void InitStoreManager(NetworkFacade networkFacade) {
    var productProvider = new ProductProvider();    
    this._storeExecutor = new BillingExecutor(productProvider);
    this._storePersister = new BillingPersister(networkFacade);
    this._billingManager = new BillingManager(this._storeExecutor, this._storePersister);
    
    this.StoreFront = new StoreFront(this._billingManager, productProvider);
  }
  
  private void OnUserModelLoaded() {
    // Both a login and a password must be stored for an automatic login. If either is missing, the
    // player goes to the auth window instead.
    if(
      this.UserModel.CheckValue<string>(BTOUserModel.Route_UserLogin)
      && this.UserModel.CheckValue<string>(BTOUserModel.Route_UserPassword)
    ) {
        
      var login = this.UserModel.GetValue<string>(BTOUserModel.Route_UserLogin);
      var password = this.UserModel.GetValue<string>(BTOUserModel.Route_UserPassword);

      this.NetworkFacade.Login(login, password).Done(OnLoginSuccess, OnLoginFailed);
    } else {
      GameUIController.ChangeWindow("AuthWindow");
    } 
  }   

  /// <summary>
  /// Billing must finish initialising before the leaderboard connects and the menu opens; a failure
  /// in either step shows the login error, then the auth window.
  /// </summary>
  private void OnLoginSuccess() {  
    // This must run before the chain below, which reads UserModel.Id for the leaderboard
    // connection.
    this.UserModel.Init(this.NetworkFacade.UserData);

    this.InitBillingManager()
      .Then(() => this.LeaderboardService.ConnectWithUniqueId(UserModel.Id.ToString()))
      .Done(() => OpenGameMenuWindow(true), exception => GameUIController.ShowConfirmationWindow(
        "window.confirmation.login_error", exception.Message, null, OpenAuthWindow));
  }
  
  public void OpenGameMenuWindow(bool afterAuth) {
    var context = new Dictionary<string, object>();
    // The "afterAuthOpen" flag is added only when the menu opens straight after login.
    // LobbySceneStarter passes false.
    if (afterAuth) {
      context.Add("afterAuthOpen", true);
    }
    GameUIController.ChangeWindow("GameMenuWindow", context);
  }

  public IPromise InitBillingManager() {
    return this._billingManager.Initialize();
  }
  
  private void OnLoginFailed(Exception exception) {
    // A connection error only offers to quit the application.
    if (exception.Data.Contains("connectionError")) {
      GameUIController.ShowConfirmationWindow(
        "window.confirmation.connection_error",
        "window.confirmation.connection_error_message",
        null,
        Instance.Exit,
        null
      );
    } else {
      // Any other login failure clears the stored user model and opens the auth window once the
      // save completes. It also deletes all PlayerPrefs, including the saved volume levels read in
      // InitSoundManager.
      this.UserModel.Clear();
      this.UserModel.Save(OpenAuthWindow);
      UnityEngine.PlayerPrefs.DeleteAll();
    }
  }

  private void OpenAuthWindow() {
    GameUIController.ChangeWindow("AuthWindow");
  }

  void Update() {
    // The network facade and TimerManager are both advanced from this per-frame update, and the
    // timers move on by Time.deltaTime seconds.
    this.NetworkFacade.Update();
    this.TimerManager.Update(Time.deltaTime);
  }

  void OnDestroy() {
    if (!_inited){
      return;
    }
    this.BackgroundMusicController.Deinit();
    this._networkDispatcher.Dispose();
    this.NetworkFacade.Deinit();
    this.NetworkCommandChain.Dispose();
    this.GameSceneManager.Dispose();
    this._storePersister.Dispose();
    this._billingManager.Dispose();
    this.MagicBroker.Dispose();
    this._buddyFightMatcher.DeInit();
  }

  public void Exit() {
    Application.Quit();
  }

}
