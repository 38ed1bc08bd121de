/*
 * Serializable description of one sound: a lookup name, a clip, a sound type defaulting to SFX and
 * a volume the Inspector limits to 0–1.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioData
{
    public string Name = "";
    [Range(0,1)]
    public float Volume = 1f;
    public AudioClip SoundClip = null;
    public SoundType SoundTypeEnum = SoundType.SFX;

    public AudioData()
    {
    }

    public AudioData(string name = "", AudioClip clip = null, SoundType soundTypeEnum = SoundType.SFX, float vol = 1f)
    {
        Name = name;
        SoundClip = clip;
        SoundTypeEnum = soundTypeEnum;
        Volume = vol;
    }
    
    /// <summary>
    /// Leaves Name at its empty default, and neither constructor clamps vol to the 0–1 range.
    /// </summary>
    public AudioData(AudioClip clip = null, SoundType soundTypeEnum = SoundType.SFX, float vol = 1f)
    {
        SoundClip = clip;
        SoundTypeEnum = soundTypeEnum;
        Volume = vol;
    }
}
