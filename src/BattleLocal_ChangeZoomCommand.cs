/// <summary>
/// Holds no data, so only its type can carry meaning.
/// </summary>
public class BattleLocal_ChangeZoomCommand {
	public BattleLocal_ChangeZoomCommand() : base() { }
}
