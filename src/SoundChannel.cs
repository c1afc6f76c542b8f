/*
 * Named slot holding one AudioSource; Loop tells SoundManager whether to replay the clip when its
 * timer ends.
 */
using UnityEngine;

public class SoundChannel
{
    public SoundChannel(string name, AudioSource source, bool loop)
    {
        Name = name;
        Source = source;
        Loop = loop;
    }

    public string Name { get; private set; }
    public AudioSource Source { get; private set; }
    public bool Loop { get; set; }
}
