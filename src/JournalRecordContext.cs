/*
 * Immutable pair of killer and victim nicks handed to a journal record widget.
 */
using UnityEngine;

public class JournalRecordContext
{
    public string KillerNick { get; private set; }
    public string VictimNick { get; private set; }

    public JournalRecordContext(string killerNick, string victimNick)
    {
        KillerNick = killerNick;
        VictimNick = victimNick;
    }
}
