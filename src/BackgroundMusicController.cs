/*
 * Picks a background clip for each game scene and plays it through the sound manager on the
 * background channel. Init stores the sound manager and subscribes to scene-load-end events. Each
 * event's scene type is mapped to a clip name, falling back to the lobby clip, and then played.
 * RestartMusic does the same for the scene that is current right now. Init must run before any
 * playback, because playback uses the stored manager. Deinit removes the subscription.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundMusicController
{
    public const string BackgroundMusicChannelName = "background";

    public const string DefaultMusicClip = "lobby";

    private Dictionary<GameSceneType, string> _musicMap;

    private ISoundManager _soundManager;

    public BackgroundMusicController()
    {
         // Scene types missing from this map are not an error: GetMusicToPlay returns
         // DefaultMusicClip for them.
         _musicMap = new Dictionary<GameSceneType, string>()
         {
             { GameSceneType.Lobby, DefaultMusicClip},
             { GameSceneType.BattleZero, "battle_zero"},
             { GameSceneType.BattleOne, "battle_one"},
             { GameSceneType.BattleTwo, "battle_two"},
             { GameSceneType.BattleThree, "battle_three"},
         };
    }

    public void RestartMusic()
    {
        // Reads the scene type from the global scene manager, not from an event payload, so it can
        // replay music outside a scene load.
        var musicToPlay = GetMusicToPlay(EntryPoint.Instance.GameSceneManager.CurrentSceneType);
        PlayBackgroundMusic(musicToPlay);
    }

    public void Init(ISoundManager soundManager)
    {
        _soundManager = soundManager;
        EventController.Instance.GetEvent<GameSceneLoadEndEvent>().Subscribe(OnGameStateChanged);
    }

    private void OnGameStateChanged(GameSceneLoadEndEvent payload)
    {
        string musicToPlay = GetMusicToPlay(payload.SceneType);
        PlayBackgroundMusic(musicToPlay);
    }

    private string GetMusicToPlay(GameSceneType sceneType)
    {
        string musicToPlay = null;
        // TryGetValue writes null into musicToPlay on a miss, so the explicit fallback return is
        // what supplies the lobby clip.
        if (_musicMap.TryGetValue(sceneType, out musicToPlay))
        {
            return musicToPlay;
        }
        return DefaultMusicClip;
    }

    private void PlayBackgroundMusic(string clipName)
    {
        // The channel and clip names both pass through SoundModifier before use; the clip's
        // modified name is prefixed with "background_".
        string channel = SoundModifier.GetModifiedChannelName(BackgroundMusicChannelName, SoundModifier.DefaultChannelId);
        string clip = SoundModifier.GetModifiedClipName(clipName, 1);
        _soundManager.PlaySound(channel, "background_" + clip, true);
    }

    public void Deinit()
    {
        // This must pass the same handler that Init subscribed, or the subscription stays live.
        EventController.Instance.GetEvent<GameSceneLoadEndEvent>().Unsubscribe(OnGameStateChanged);
    }
}
