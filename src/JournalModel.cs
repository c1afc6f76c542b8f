/*
 * Relays each player-death battle event as a journal record of the actor's nick and the target's
 * nick; Init subscribes and DeInit unsubscribes.
 */
using System;
using UnityEngine;

public class JournalModel
{
    public event Action<string, string> JournalRecordAdded = delegate { };

    #region Public
    public void Init()
    {
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Subscribe(OnPlayerDead);
    }

    private void OnPlayerDead(Battle_PlayerDeadEvent data)
    {
        JournalRecordAdded(data.ActorNick, data.TargetNick);
    }

    public void DeInit()
    {
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Unsubscribe(OnPlayerDead);
    }
    #endregion
}
