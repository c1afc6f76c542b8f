/// <summary>
/// Carries the scene type published when a scene change begins.
/// </summary>
public class GameSceneLoadBeginEvent
{
  public GameSceneLoadBeginEvent(GameSceneType sceneType) {
    SceneType = sceneType;
  }
  
  public GameSceneType SceneType { get; private set; }
}
