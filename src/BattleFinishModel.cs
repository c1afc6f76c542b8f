/*
 * Stores the latest winner and raises WinnerAnnounced with it on every SetWinner call.
 */
using System;

public class BattleFinishModel
{
    public event Action<StatEntry> WinnerAnnounced = (a) => { };

    private StatEntry _winner = null;

    public void SetWinner(StatEntry winner)
    {
        _winner = winner;
        WinnerAnnounced(_winner);
    }
}
