using UnityEngine;

/// <summary>
/// A volume setting shared by a group of sounds: sound, music, ambience or UI. The options menu shows
/// and saves RawVolume; every AudioEffect of the group plays at that volume, following it while it sounds.
/// </summary>
public class AudioGroup : ScriptableObject
{
    [SerializeField, Range(0f, 1f)] private float rawVolume = 1f;

    /// <summary>
    /// The setting as the options menu shows it, from 0 to 1; values outside are clamped.
    /// </summary>
    public float RawVolume
    {
        get => rawVolume;
        set => rawVolume = Mathf.Clamp01(value);
    }
}
