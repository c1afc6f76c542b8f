/*
 * Plays the visual effect and the sound for every common effect event received while an instance
 * exists; it subscribes in its constructor and unsubscribes in Dispose. The effect's custom data
 * serves as the FX argument and also as an item id, whose magic type picks the sound clip. The
 * sound plays on the magic channel as adjusted for the acting player.
 */
using System;

public class MagicReceiver : IDisposable
{
    public const string MagicChannelName = "magic";

    /// <summary>
    /// Duration passed to every FX played here.
    /// </summary>
    private float _magicEffectTime = 1f;

    public MagicReceiver()
    {
        EventController.Instance.GetEvent<BattleLocal_PlayerCommonEffectEvent>().Subscribe(OnCommonEffectReceived);
    }

    private void OnCommonEffectReceived(BattleLocal_PlayerCommonEffectEvent eventData)
    {
        PlayEffect(eventData);
        PlaySound(eventData);
    }

    private void PlayEffect(BattleLocal_PlayerCommonEffectEvent eventData)
    {
        var effect = eventData.ParentEvent.Effect;
        FXHelper.PlayFX(effect.EffectCustomData, effect.EffectCustomPosition, _magicEffectTime);
    }

    private void PlaySound(BattleLocal_PlayerCommonEffectEvent eventData)
    {
        var sourceType = GetMagicSound(eventData.ParentEvent.Effect.EffectCustomData);
        var modifiedChannelName = SoundModifier.GetModifiedChannelName(MagicChannelName, eventData.ParentEvent.ActorId);
        // For example, a Fire item gives the clip name magic_fire, and a type outside the four
        // listed gives magic_default.
        var clipName = string.Format("{0}_{1}", MagicChannelName, sourceType);
        EntryPoint.Instance.SoundManager.PlaySound(modifiedChannelName, clipName, false);
    }

    private string GetMagicSound(string effectCustomData)
    {
        var magicItemInfo = EntryPoint.Instance.ItemInfoProvider.GetItemInfo(effectCustomData);
        
        switch (magicItemInfo.magicType)
        {
            case MagicType.Earth:   return "earth";   
            case MagicType.Fire:    return "fire";   
            case MagicType.Water:   return "water";   
            case MagicType.Wind:    return "wind";   
        }
        
        return "default";
    }

    public void Dispose()
    {
        EventController.Instance.GetEvent<BattleLocal_PlayerCommonEffectEvent>().Unsubscribe(OnCommonEffectReceived);
    }
}
