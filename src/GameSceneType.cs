/// <summary>
/// The scenes GameSceneManager loads; None is the state before the first load.
/// </summary>
public enum GameSceneType
{
    None,
    Lobby,
    BattleZero,
    BattleOne,
    BattleTwo,
    BattleThree,
}
