/*
 * Turns one unit's model events into sounds. Init subscribes to weapon changes, the attack,
 * emotion and jump effects, and the spawn, death and monster-key events, and each handler picks a
 * clip name and sends it through PlaySound. The clip depends on the attack type carried in the
 * effect text or on the unit's creature type. OnDestroy removes the same subscriptions.
 */
using System;
using UnityEngine;

public class UnitViewSound : MonoBehaviour
{
    public const string PlayerChannelName = "player";
	public const string SpawnClipName = "spawn";
	public const string DeathManClipName = "death_man";
	public const string DeathWomanClipName = "death_woman";
	public const string DeathSkeletonClipName = "death_skeleton";
	public const string RoarManClipName = "roar_man";
	public const string RoarWomanClipName = "roar_woman";
	public const string RoarSkeletonClipName = "roar_skeleton";
    public const string JumpManClipName = "jump_man";
	public const string JumpWomanClipName = "jump_woman";
	public const string JumpSkeletonClipName = "jump_skeleton";
    public const string AttackAirClipName = "attack_air";
    public const string AttackMeatClipName = "attack_meat";
    public const string AttackThrowClipName = "attack_throw";
    public const string WeaponTakeClipName = "weapon_take";
    public const string MonsterKeyTakeClipName = "monster_take";
	
    /// <summary>
    /// Passed to SoundModifier when a sound allows randomizing; 1 is passed otherwise.
    /// </summary>
    public const int SoundRandomizationFactor = 2;
	
	private ISoundManager _soundManager;
    private UnitModelBase _unitModel;

    public void Init(ISoundManager soundManager, UnitModelBase unitModel)
    {
        _soundManager = soundManager;
        _unitModel = unitModel;

        _unitModel.SubscribeProperty.SubscribeToProperty<WeaponInfo>("weapon", OnUnitWeaponChanged);
        _unitModel.SubscribeProperty.SubscribeToEvent<BattleEffectData>("effectAttack", OnUnitEffectAttackPublished);
        _unitModel.SubscribeProperty.SubscribeToEvent<BattleEffectData>("effectEmotion", OnUnitEffectEmotionPublished);
        _unitModel.SubscribeProperty.SubscribeToEvent<BattleEffectData>("effectJump", OnUnitEffectJumpPublished);
        // SpawnClipName doubles as the event key, since both are "spawn".
        _unitModel.SubscribeProperty.SubscribeToEvent<bool>(SpawnClipName, OnUnitSpawnPublished);
        _unitModel.SubscribeProperty.SubscribeToEvent<bool>("death", OnUnitDeathPublished);
        _unitModel.SubscribeProperty.SubscribeToEvent<bool>("monsterKey", OnMonsterKeyPublished);
    }

    private void OnMonsterKeyPublished(bool extraData)
    {
        // Plays on the model's monsterKey event, the same event on which UnitViewBase shows the
        // pointer.
        PlaySound(PlayerChannelName, MonsterKeyTakeClipName);
    }

    private void OnUnitWeaponChanged(WeaponInfo oldWeapon, WeaponInfo newWeapon)
    {
        // Weapon pickups use randomizing, as do the three attack sounds; the spawn, death, jump,
        // roar and monster-key sounds do not.
        PlaySound(PlayerChannelName, WeaponTakeClipName, true);
    }

    private void OnUnitEffectAttackPublished(BattleEffectData effect)
    {
        // The effect text is an enum name produced by UnitModelOriginal's ToString calls.
        // Enum.Parse throws for text that names no member, so an effect with unknown custom data
        // fails here.
        Battle_AttackType attackType = (Battle_AttackType)Enum.Parse(typeof(Battle_AttackType), effect.EffectCustomData);

        // Any value without a case parses but plays nothing.
        switch (attackType)
        {
            case Battle_AttackType.Air:
            {
                PlaySound(PlayerChannelName, AttackAirClipName, true);
                break;
            }
            case Battle_AttackType.Meat:
            {
                PlaySound(PlayerChannelName, AttackMeatClipName, true);
                break;
            }
            case Battle_AttackType.Throw:
            {
                PlaySound(PlayerChannelName, AttackThrowClipName, true);
                break;
            }
        }
    }

    private void OnUnitEffectEmotionPublished(BattleEffectData effect)
    {
        // Emotion and jump sounds vary by creature type, while attack and weapon sounds are
        // shared.
        var roarClipName = GetRoarClipName(_unitModel.CreatureType);
        PlaySound(PlayerChannelName, roarClipName);
    }

    private void OnUnitEffectJumpPublished(BattleEffectData effect)
    {
        var jumpClipName = GetJumpClipName(_unitModel.CreatureType);
        PlaySound(PlayerChannelName, jumpClipName);
    }

    private void OnUnitSpawnPublished(bool extraData)
    {
        PlaySound(PlayerChannelName, SpawnClipName);
    }

    private void OnUnitDeathPublished(bool extraData)
    {
        var deathClipName = GetDeathClipName(_unitModel.CreatureType);
        PlaySound(PlayerChannelName, deathClipName);
    }

    /// <summary>
    /// Man, Woman and Skeleton each have their own clip, and any other creature type falls back to
    /// the man clip. The jump and roar lookups below follow the same rule.
    /// </summary>
    private string GetDeathClipName(CreatureType creatureType)
    {
        switch(creatureType)
        {
            case CreatureType.Man:
            {
                return DeathManClipName;
            }
            case CreatureType.Woman:
            {
                return DeathWomanClipName;
            }
            case CreatureType.Skeleton:
            {
                return DeathSkeletonClipName;
            }
        }
        return DeathManClipName;
    }

    private string GetJumpClipName(CreatureType creatureType)
    {
        switch(creatureType)
        {
            case CreatureType.Man:
            {
                return JumpManClipName;
            }
            case CreatureType.Woman:
            {
                return JumpWomanClipName;
            }
            case CreatureType.Skeleton:
            {
                return JumpSkeletonClipName;
            }
        }
        return JumpManClipName;
    }

    private string GetRoarClipName(CreatureType creatureType)
    {
        switch(creatureType)
        {
            case CreatureType.Man:
            {
                return RoarManClipName;
            }
            case CreatureType.Woman:
            {
                return RoarWomanClipName;
            }
            case CreatureType.Skeleton:
            {
                return RoarSkeletonClipName;
            }
        }
        return RoarManClipName;
    }

    /// <summary>
    /// The channel name is modified with this unit's user id, and the clip name with a factor of 2
    /// or 1. The sound manager then receives the plain channel name, an underscore and the modified
    /// clip, for example "player_" followed by the modified "attack_air". The last argument is
    /// false for every sound.
    /// </summary>
    private void PlaySound(string channelName, string clipName, bool enableRandomizing = false)
    {
        var modifiedChannel = SoundModifier.GetModifiedChannelName(channelName, _unitModel.UserId);
        var modifiedClip = SoundModifier.GetModifiedClipName(clipName, enableRandomizing ? SoundRandomizationFactor : 1);
        _soundManager.PlaySound(modifiedChannel, channelName + "_" + modifiedClip, false);
    }

    private void OnDestroy()
    {
        // Mirrors Init key for key, so adding a subscription there needs a matching removal here.
        _unitModel.SubscribeProperty.UnsubscribeFromProperty<WeaponInfo>("weapon", OnUnitWeaponChanged);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<BattleEffectData>("effectAttack", OnUnitEffectAttackPublished);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<BattleEffectData>("effectEmotion", OnUnitEffectEmotionPublished);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<BattleEffectData>("effectJump", OnUnitEffectJumpPublished);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<bool>(SpawnClipName, OnUnitSpawnPublished);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<bool>("death", OnUnitDeathPublished);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<bool>("monsterKey", OnMonsterKeyPublished);
    }
}
