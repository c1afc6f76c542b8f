/// <summary>
/// Carries the scene type published once Unity finishes loading a scene.
/// </summary>
public class GameSceneLoadEndEvent
{
  public GameSceneLoadEndEvent(GameSceneType sceneType) {
    SceneType = sceneType;
  }
  
  public GameSceneType SceneType { get; private set; }
}
