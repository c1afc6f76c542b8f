/*
 * Looks up clips by name in a list set in the inspector; the first entry whose name matches wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClipSource : MonoBehaviour, IClipSource
{
    [SerializeField]
    private List<ClipPair> _clipPairs;

    public ClipPair GetAudioClip(string clipName)
    {
        foreach (var clipPair in _clipPairs)
        {
            if (clipPair.ClipName == clipName)
            {
                return clipPair;
            }
        }
        // An unknown name throws rather than returning null, so PlaySound never receives a missing
        // clip.
        throw new Exception(string.Format("No clip with name {0} was found.", clipName));
    }
}
