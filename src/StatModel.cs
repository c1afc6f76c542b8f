/*
 * Holds the battle scoreboard as a list of stat entries, sorted by StatEntry order after each
 * change, and raises StatChanged with that same list after every update. A full player list
 * replaces everything, and a respawn inserts or replaces one player's entry. A death adds a kill
 * to the actor and a death to the target. A user leaving the room removes their entry, and monster
 * mode start zeroes all counts. Entries are replaced rather than edited because StatEntry has no
 * public setters.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

public class StatModel
{
    /// <summary>
    /// Handlers receive the live list rather than a copy, so they see later changes to it.
    /// </summary>
    public event Action<List<StatEntry>> StatChanged = _ => { };

    public List<StatEntry> CurrentStat
    {
        get;
        private set;
    }

    public void Init()
    {
        CurrentStat = new List<StatEntry>();
        EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Subscribe(OnPlayerRespawn);
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Subscribe(OnPlayerDead);
        EventController.Instance.GetEvent<Battle_PlayersListUpdatedEvent>().Subscribe(OnPlayerSync);
        EventController.Instance.GetEvent<Battle_MonsterModeStartEvent>().Subscribe(OnMonsterModeStartReceived);
        EntryPoint.Instance.NetworkFacade.UserExitRoom += OnUserExitRoom;
    }

    private void OnMonsterModeStartReceived(Battle_MonsterModeStartEvent data)
    {
        DropStatistics();
    }

    private void DropStatistics()
    {
        for (int i = 0; i < CurrentStat.Count; i++)
        {
            StatEntry item = CurrentStat[i];
            // Keeps the id, model and nick but resets both counts to zero, so the sort then orders
            // by Id alone.
            CurrentStat[i] = new StatEntry(item.Id, item.ModelId, item.Nick, 0, 0);
        }        
        CurrentStat.Sort();
        StatChanged(CurrentStat);
    }

    private void OnUserExitRoom(User user, Room room)
    {
        int userId = GetIdFromUser(user);
        CurrentStat.RemoveAll(entity => entity.Id == userId);
        StatChanged(CurrentStat);
    }

    private int GetIdFromUser(User user)
    {
        // Reads the id from the user's data variable, which must hold an ISFSObject with an int
        // id.
        var userData = (ISFSObject)user.GetVariable("data").Value;
        return userData.GetInt("id");
    }

    private void OnPlayerRespawn(Battle_PlayerRespawnEvent data)
    {
        UpdateList(data.Player);
        StatChanged(CurrentStat);
    }

    private void OnPlayerDead(Battle_PlayerDeadEvent data)
    {
        // ActorId is credited with the kill and TargetId with the death.
        UpdateList(data.ActorId, data.TargetId);
        StatChanged(CurrentStat);
    }

    private void OnPlayerSync(Battle_PlayersListUpdatedEvent data)
    {
        UpdateList(data.BattlePlayers);
        StatChanged(CurrentStat);
    }

    private void UpdateList(int actorId, int targetId)
    {
        StatEntry originalActorEntry = null;
        StatEntry originalTargetEntry = null;

        // Scans the whole list; an id that is not present leaves its entry null, and that side is
        // skipped.
        foreach (StatEntry statEntry in CurrentStat)
        {
            if (statEntry.Id == actorId)
            {
                originalActorEntry = statEntry;
            }

            if (statEntry.Id == targetId)
            {
                originalTargetEntry = statEntry;
            }
        }

        if (originalActorEntry != null)
        {
            CurrentStat.Remove(originalActorEntry);
            var updatedActorEntry = new StatEntry(originalActorEntry.Id, originalActorEntry.ModelId, originalActorEntry.Nick,  originalActorEntry.Kills + 1,  originalActorEntry.Deaths);
            CurrentStat.Add(updatedActorEntry);
            // When one player is both actor and target, the target is switched to the updated
            // entry so the added kill is kept; for example, 3 kills and 2 deaths become 4 kills
            // and 3 deaths.
            if (originalTargetEntry == originalActorEntry) originalTargetEntry = updatedActorEntry;
        }

        if (originalTargetEntry != null)
        {
            CurrentStat.Remove(originalTargetEntry);
            var updatedTargetEntry = new StatEntry(originalTargetEntry.Id, originalTargetEntry.ModelId, originalTargetEntry.Nick,  originalTargetEntry.Kills, originalTargetEntry.Deaths + 1);
            CurrentStat.Add(updatedTargetEntry);
        }
        
        CurrentStat.Sort();
    }

    private void UpdateList(List<BattlePlayerData> data)
    {
        // A sync replaces the contents in place, so anyone holding the list reference sees the new
        // rows.
        CurrentStat.Clear();

        foreach (BattlePlayerData battlePlayerData in data)
        {
            var statEntry = new StatEntry(battlePlayerData.ActorId, battlePlayerData.ModelId, battlePlayerData.Nick, battlePlayerData.Kills, battlePlayerData.Deaths);
            CurrentStat.Add(statEntry);
        }

        CurrentStat.Sort();
    }

    private void UpdateList(BattlePlayerData data)
    {
        var entry = new StatEntry(data.ActorId, data.ModelId, data.Nick, data.Kills, data.Deaths);
        // Remove matches by Id, so this drops the first existing entry for that player before the
        // fresh one is added.
        CurrentStat.Remove(entry);
        CurrentStat.Add(entry);
        CurrentStat.Sort();
    }

    public void DeInit()
    {
        EventController.Instance.GetEvent<Battle_PlayerRespawnEvent>().Unsubscribe(OnPlayerRespawn);
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Unsubscribe(OnPlayerDead);
        EventController.Instance.GetEvent<Battle_PlayersListUpdatedEvent>().Unsubscribe(OnPlayerSync);
        EventController.Instance.GetEvent<Battle_MonsterModeStartEvent>().Unsubscribe(OnMonsterModeStartReceived);
        EntryPoint.Instance.NetworkFacade.UserExitRoom -= OnUserExitRoom;
    }
}
