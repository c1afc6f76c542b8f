/*
 * Loads scenes by GameSceneType and carries a context dictionary from the code that requests a
 * change to the scene being loaded. ChangeScene stores the context, publishes a begin event and
 * asks Unity to load the scene. Unity's sceneLoaded callback then maps the loaded scene's name
 * back to a type, records it and publishes an end event. The callback is registered in the
 * constructor and removed only by Dispose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class GameSceneManager:IDisposable {
  /// <summary>
  /// Each type maps to one scene name. Lookups scan this list in either direction and throw when a
  /// type or a name is absent.
  /// </summary>
  private List<KeyValuePair<GameSceneType, string>> _gameSceneMap = new List<KeyValuePair<GameSceneType, string>>() {          
    new KeyValuePair<GameSceneType, string>(GameSceneType.Lobby, "LobbyScene"),
    new KeyValuePair<GameSceneType, string>(GameSceneType.BattleZero, "BattleZero"),
    new KeyValuePair<GameSceneType, string>(GameSceneType.BattleOne, "BattleOne"),
    new KeyValuePair<GameSceneType, string>(GameSceneType.BattleTwo, "BattleTwo"),
    new KeyValuePair<GameSceneType, string>(GameSceneType.BattleThree, "BattleThree")
  };
 
  public GameSceneType CurrentSceneType { get; private set; }
  
  public Dictionary<string, object> CurrentSceneContext { get; private set; }

  public GameSceneManager() {
    SceneManager.sceneLoaded += OnSceneLoaded;
    this.CurrentSceneType = GameSceneType.None;
    this.CurrentSceneContext = new Dictionary<string, object>();
  }
  
  public void ChangeScene(GameSceneType sceneType, Dictionary<string, object> sceneContext = null) {
    var sceneName = this.GetSceneNameByType(sceneType);
    // Replaces the previous context and becomes null when none is passed. The new scene's
    // components can read it until the next change.
    this.CurrentSceneContext = sceneContext;

    var sceneBeginEvent = new GameSceneLoadBeginEvent(sceneType);
    EventController.Instance.GetEvent<GameSceneLoadBeginEvent>().Publish(sceneBeginEvent);

    SceneManager.LoadScene(sceneName);
  }
  
  private GameSceneType GetSceneTypeByName(string sceneName) {
    foreach (var gameSceneRecord in this._gameSceneMap) {
      if (gameSceneRecord.Value == sceneName) {
        return gameSceneRecord.Key;
      }
    }
    
    throw new Exception(String.Format("No map type found for scene name {0}", sceneName));
  }
  
  private string GetSceneNameByType(GameSceneType sceneType) {
    foreach (var gameSceneRecord in this._gameSceneMap) {
      if (gameSceneRecord.Key == sceneType) {
        return gameSceneRecord.Value;
      }
    }
    
    throw new Exception(String.Format("No map name found for scene type {0}", sceneType));
  }
  
  private void OnSceneLoaded(Scene scene, LoadSceneMode loadType) {
    // This runs for every scene Unity loads, so a scene whose name is not in the map throws here.
    var currentSceneType = this.GetSceneTypeByName(scene.name);
    this.CurrentSceneType = currentSceneType;
    
    var sceneEndEvent = new GameSceneLoadEndEvent(currentSceneType);
    EventController.Instance.GetEvent<GameSceneLoadEndEvent>().Publish(sceneEndEvent);
  }

  public void Dispose() {
    SceneManager.sceneLoaded -= OnSceneLoaded;
  }
}
