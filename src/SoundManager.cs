/*
 * Plays named clips on named channels. Each channel borrows one AudioSource from the sound source
 * pool. A timer named after the channel and set to the clip length decides when playback ends: its
 * callback replays the clip for looping channels and otherwise stops the source and returns it to
 * the pool. Looping is done by restarting the clip, not by AudioSource.loop. Volume comes from the
 * clip's VolumeLayer, falling back to DefaultVolume, and the timer manager must be updated for
 * channels to end or loop.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SoundManager : ISoundManager
{
    /// <summary>
    /// Volume for any layer that never had SetVolume; changing it affects only later plays.
    /// </summary>
    public static float DefaultVolume = 0.5f;

    private Dictionary<string, SoundChannel> _existingChannels;
    private Dictionary<VolumeLayer, float> _volumeMap = new Dictionary<VolumeLayer, float>();
    private ISoundSource _soundSource;
    private IClipSource _clipSource;
    private ITimerManager _timerManager;

    public SoundManager(ISoundSource soundSource, IClipSource clipSource, ITimerManager timerManager)
    {
        _existingChannels = new Dictionary<string, SoundChannel>();
        _soundSource = soundSource;
        _clipSource = clipSource;
        _timerManager = timerManager;
    }

    public void PlaySound(string channelName, string clipName, bool loop)
    {
        var clip = GetClip(clipName);
        // A channel already in use keeps its AudioSource, so the new clip cuts off the old one.
        var channel = GetChannel(channelName);
        // Example: with no SetVolume for the clip's layer, the clip plays at 0.5.
        var volume = GetVolume(clip.VolumeLayer);
        PlayChannel(channel, clip.ClipData, loop, volume);
    }

    public void SetVolume(VolumeLayer volumeLayer, float volume)
    {
        // Takes effect on the next PlaySound; a looping channel keeps its old volume, because a
        // restart reuses the source's current volume.
        _volumeMap[volumeLayer] = volume;
    }

    private float GetVolume(VolumeLayer volumeLayer)
    {
        float result = SoundManager.DefaultVolume;
        if (_volumeMap.TryGetValue(volumeLayer, out result))
        {
            return result;
        }
        return SoundManager.DefaultVolume;
    }

    public void StopSound(string channelName)
    {
        // A registered channel has not ended yet; unknown names are ignored.
        if (IsChannelPlaying(channelName))
        {
            var channel = GetExistingChannel(channelName);
            RemoveChannel(channel);
            // Dropping the timer keeps OnChannelPlayComplete from running for a channel that no
            // longer exists.
            _timerManager.DropTimer(channelName);
        }
    }

    public void StopAllSounds()
    {
        foreach (var channelName in _existingChannels.Keys)
        {
            var channel = _existingChannels[channelName];
            channel.Source.Stop();
            _soundSource.ReleaseAudioSource(channel.Source);
            _timerManager.DropTimer(channelName);
        }
        _existingChannels.Clear();
    }

    private ClipPair GetClip(string clipName)
    {
        return _clipSource.GetAudioClip(clipName);
    }

    private void PlayChannel(SoundChannel channel, AudioClip clip, bool loop, float volume)
    {
        // The timer name equals the channel name, so replaying on a channel replaces its previous
        // timer; a 30-second looping clip restarts after every 30 seconds of timer updates.
        _timerManager.SetTimer(channel.Name, clip.length, OnChannelPlayComplete);
        channel.Source.Stop();
        channel.Loop = loop;
        channel.Source.clip = clip;
        channel.Source.volume = volume;
        channel.Source.Play();
    }

    /// <summary>
    /// Throws if the channel is gone; StopSound and StopAllSounds drop the timer, so it is not
    /// reached for channels they removed.
    /// </summary>
    private void OnChannelPlayComplete(string channelName)
    {
        var channel = GetExistingChannel(channelName);
        if (channel.Loop)
        {
            // Replays the current clip at the source's current volume, which also resets the
            // timer.
            PlayChannel(channel, channel.Source.clip, channel.Loop, channel.Source.volume);
        }
        else
        {
            RemoveChannel(channel);
        }
    }

    private SoundChannel GetChannel(string channelName)
    {
        if (IsChannelPlaying(channelName))
        {
            return GetExistingChannel(channelName);
        }
        // A new channel starts with Loop false, and PlayChannel then sets the real value.
        return CreateNewChannel(channelName);
    }

    private SoundChannel CreateNewChannel(string channelName)
    {
        AudioSource source = _soundSource.GetAudioSource();
        var channel = new SoundChannel(channelName, source, false);
        _existingChannels.Add(channelName, channel);
        return channel;
    }

    private void RemoveChannel(SoundChannel channel)
    {
        channel.Source.Stop();
        _soundSource.ReleaseAudioSource(channel.Source);
        _existingChannels.Remove(channel.Name);
    }

    private SoundChannel GetExistingChannel(string channelName)
    {
        SoundChannel answer = null;
        if (_existingChannels.TryGetValue(channelName, out answer))
        {
            return answer;
        }
        throw new Exception(string.Format("No channel with name {0} was found.", channelName));
    }

    private bool IsChannelPlaying(string channelName)
    {
        // Reports whether the channel is registered, not whether the source is audible.
        return _existingChannels.ContainsKey(channelName);
    }
}
