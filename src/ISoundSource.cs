using UnityEngine;

/// <summary>
/// Lends AudioSources to the sound manager.
/// </summary>
public interface ISoundSource
{
    AudioSource GetAudioSource();

    void ReleaseAudioSource(AudioSource source);
}
