/*
 * Serializable record tying a clip name to an AudioClip asset and its VolumeLayer; Unity
 * serialization fills the fields, which are exposed read-only.
 */
using System;
using UnityEngine;

[Serializable]
public class ClipPair
{
    [SerializeField]
    private string _clipName;

    [SerializeField]
    private AudioClip _clipData;

    [SerializeField]
    private VolumeLayer _volumeLayer;

    public string ClipName
    {
        get { return _clipName; }
    }

    public AudioClip ClipData
    {
        get { return _clipData; }
    }

    public VolumeLayer VolumeLayer
    {
        get { return _volumeLayer; }
    }
}
