/*
 * Starts a battle as soon as the scene wakes. It reads the context left by the last scene change
 * and either joins a buddy's named room or matches into one of the server's rooms for the chosen
 * map. On success it initialises the player, weapon and monster handlers against the shared battle
 * zone, tells any buddies the room name and switches the UI to the battle window. Failed room
 * searches are retried on a timer a limited number of times. A failed buddy join, or a search
 * failure with no retries left, shows an error whose confirmation returns to the lobby.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Match;
using Sfs2X.Requests;
using Sfs2X.Logging;

public class BattleSceneStarter : MonoBehaviour {  

  [SerializeField]
  private MonsterHandler _monsterHandler;
  
  [SerializeField]
  private PlayersHandler _playersHandler;
  
  [SerializeField]
  private WeaponsHandler _weaponsHandler;   
  
  [SerializeField]
  private CameraController _cameraPositionController;

  [SerializeField]
  private CameraShake _cameraShakeController;

  [SerializeField]
  private BattleZone _battleZone;

  /// <summary>
  /// Retries left for room searches. It is never reset, so it counts failures over the whole life
  /// of this component.
  /// </summary>
  private int _tryCount = GameConstants.MatchMakingRetryCount;
  
  void Awake() 
  {
    UnityThreadHelper.EnsureHelper();
    this.StartMatch();  
  }    

  private void StartMatch() {
    var networkFacade = EntryPoint.Instance.NetworkFacade;
    var matchMaker = EntryPoint.Instance.MatchMaker;
    
    var context = EntryPoint.Instance.GameSceneManager.CurrentSceneContext;
    
    // This is read before the branch, so the context must hold "mapId" even when joining a buddy's
    // room; a missing key throws from the dictionary indexer.
    var mapId = (string) context["mapId"];
    
    if (context.ContainsKey("fullRoomName")) {
      matchMaker
        .BuddyJoin((string)context["fullRoomName"])
        .Done(OnMatchFound, OnBuddyJoinFailed);
    } else {
      var rooms = networkFacade.Rooms;
      rooms.Sort(this.CompareRoomsByName);
      matchMaker
        .MakeMatch(rooms, mapId)
        .Done(OnMatchFound, OnMatchSearchFailed);
    }
  }

  private void BroadcastFight(List<Buddy> readyBuddies, string roomName) {
    this.SendMessageToBuddies(roomName, readyBuddies);
  }

  private void SendMessageToBuddies(String fullBroadcastMessage, List<Buddy> readyBuddies) {
    EntryPoint.Instance.NetworkFacade.SendBuddyMessage(fullBroadcastMessage, readyBuddies);
  }

  private void OnBuddyJoinFailed(Exception exception) {
    HandleUnrecoverableError(exception);   
  }

  private void OnMatchFound(Room room) {        
    var context = EntryPoint.Instance.GameSceneManager.CurrentSceneContext;
    var battleWindow = (BattleWindow) context["battleWindow"];
    var inputController = battleWindow.InputController;
    var magicController = battleWindow.MagicController;
    
    this._playersHandler.Init(
      room,
      this._battleZone,
      inputController,
      magicController,
      this._cameraPositionController,
      this._cameraShakeController,
      battleWindow
    );
    
    this._weaponsHandler.Init(_battleZone);
    
    this._monsterHandler.Init(this._battleZone);

    // Buddies are notified only after the handlers are initialised, and the message they receive
    // is the room's name.
    BuddiesSupport(context, room);

    var battleWindowContext = new Dictionary<string, object>();
    battleWindowContext.Add("battleRoom", room);   
    GameUIController.ChangeWindow("BattleWindow", battleWindowContext);
  }

  private void BuddiesSupport(Dictionary<string, object> context, Room room) {
    if (context.ContainsKey("buddies")) {
      List<Buddy> buddies = (List<Buddy>) context["buddies"];
      this.BroadcastFight(buddies, room.Name);
    }
  }

  private void OnMatchSearchFailed(Exception exception) {  
    // The decrement is postfix. With a retry count of 3, failures one to three each schedule
    // StartMatch again after MatchMakingRetryTime. The fourth failure finds 0 and shows the error,
    // so there are four searches in all.
    if (_tryCount-- > 0) {
      EntryPoint.Instance.TimerManager.SetTimer("retryTimer", GameConstants.MatchMakingRetryTime, timerHash => StartMatch());
    } else {
      HandleUnrecoverableError(exception);
    }
  }

  private void HandleUnrecoverableError(Exception exception) {
    GameUIController.HideLoadingWindow();
    
    // Confirming this window calls SkipToLobby. The loading window is hidden just before it.
    GameUIController.ShowConfirmationWindow(
      "window.confirmation.battle_creation_error",
      exception.Message,
      null,
      () => SkipToLobby(),
      null
    );
  }

  private void SkipToLobby() {
    var context = new Dictionary<string, object>();
    // LobbySceneStarter checks this key to run its post-battle flow. No "kills" entry is added
    // here, so the lobby counts zero kills.
    context.Add("returnFromBattle", true);
    EntryPoint.Instance.GameSceneManager.ChangeScene(GameSceneType.Lobby, context);
  }

  private int CompareRoomsByName(Room x, Room y) {
    return x.Name.CompareTo(y.Name);
  }
  
}
