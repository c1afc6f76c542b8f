/*
 * Hands out AudioSource components added to this GameObject and takes them back for reuse. The map
 * flags each source as in use (true) or free (false). GetAudioSource returns a free source or adds
 * a new component. Released sources are stopped, disabled and marked free but never removed, so
 * the number of components grows to the peak number of channels in use at once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Provides reusable AudioSource instances from pool (to avoid creating them every new sound).
/// </summary>
public class SoundSource : MonoBehaviour, ISoundSource
{
    // audio source, flag enabled
    private Dictionary<AudioSource, bool> _instances = new Dictionary<AudioSource, bool>();

    public AudioSource GetAudioSource()
    {
        foreach (var sourcePair in _instances)
        {
            var instance = sourcePair.Key;
            var enabled = sourcePair.Value;
            if (enabled == false)
            {
                _instances[instance] = true;
                instance.enabled = true;
                return instance;
            }
        }
        return CreateAudioSource();
    }

    public void ReleaseAudioSource(AudioSource source)
    {
        source.Stop();
        // Cleared so the next user does not inherit looping.
        source.loop = false;
        source.enabled = false;
        _instances[source] = false;
    }

    private AudioSource CreateAudioSource()
    {
        AudioSource instance = gameObject.AddComponent<AudioSource>();
        _instances.Add(instance, true);
        return instance;
    }
}
