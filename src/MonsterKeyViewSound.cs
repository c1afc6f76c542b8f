/*
 * Plays the monster key's spawn sound when the model publishes its spawn event. Init wires the
 * subscriptions and OnDestroy removes them, so OnDestroy relies on Init having set
 * _monsterKeyModel.
 */
using UnityEngine;

public class MonsterKeyViewSound : MonoBehaviour
{
    public const string MonsterChannelName = "monster";
	public const string SpawnClipName = "spawn";

    private ISoundManager _soundManager;
    private MonsterKeyModelBase _monsterKeyModel;

    public void Init(ISoundManager soundManager, MonsterKeyModelBase monsterKeyModel)
    {
        _soundManager = soundManager;
        _monsterKeyModel = monsterKeyModel;

        // SpawnClipName holds the same text as MonsterKeyModelBase.EventSpawn, so it serves as the
        // event key here.
        _monsterKeyModel.SubscribeProperty.SubscribeToEvent<bool>(SpawnClipName, OnMonsterKeySpawnPublished);
        _monsterKeyModel.SubscribeProperty.SubscribeToEvent<bool>(MonsterKeyModelBase.EventDeath, OnMonsterKeyDeathPublished);
    }

    private void OnMonsterKeyDeathPublished(bool extraData)
    {
    }

    private void OnMonsterKeySpawnPublished(bool extraData)
    {
        var modifiedChannel = SoundModifier.GetModifiedChannelName(MonsterChannelName, SoundModifier.DefaultChannelId);
        var modifiedClip = SoundModifier.GetModifiedClipName(SpawnClipName, 1);
        // Unlike the player sounds, the clip key gets a fixed "monster_" prefix and the default
        // channel id, with no randomizing factor.
        _soundManager.PlaySound(modifiedChannel, "monster_" + modifiedClip, false);
    }

    private void OnDestroy()
    {
        _monsterKeyModel.SubscribeProperty.UnsubscribeFromEvent<bool>(SpawnClipName, OnMonsterKeySpawnPublished);
        _monsterKeyModel.SubscribeProperty.UnsubscribeFromEvent<bool>(MonsterKeyModelBase.EventDeath, OnMonsterKeyDeathPublished);
    }
}
