using UnityEngine;

/// <summary>
/// A clip and how SoundEventManager plays it: music follows the music volume, the rest the
/// effects volume.
/// </summary>
[System.Serializable]
public class RefAudioClip
{
    public AudioClip clip;
    public bool isMusic;
    [Range(0f, 1f)]
    public float volume = 1f;
}
