/*
 * Shows one kill as killer and victim nicks, filled from a JournalRecordContext.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class JournalRecord : ShifterItemBase
{
    [SerializeField]
    private Text _killerText;

    [SerializeField]
    private Text _victimText;

    #region Public
    public override void Init(object itemContext)
    {
        // A null or differently typed context fails the cast and throws, instead of showing empty
        // names.
        var context = itemContext as JournalRecordContext;

        var isCastingSuccessed = context != null;
        if (!isCastingSuccessed)
        {
            throw new Exception("JournalRecord: Casting from object to JournalRecordContext failed.");
        }

        _killerText.text = context.KillerNick;
        _victimText.text = context.VictimNick;
    }
    #endregion
}
