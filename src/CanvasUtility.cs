using System.IO;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Sits on the main HUD canvas: gives the canvas to the UI that positions itself in its space, the HUD particle effects
/// hidden while a full-screen menu is open, and whether the stat bars skip their change effects in this scene.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class CanvasUtility : Singleton<CanvasUtility>
{
    [SerializeField] private ParticleSystem[] hudFX = new ParticleSystem[0];

    [SerializeField] private bool statsDisabled;

    public static Canvas MainCanvas => Instance ? Instance.GetComponent<Canvas>() : null;

    /// <summary>
    /// Empty when the scene has no main canvas.
    /// </summary>
    public static ParticleSystem[] HUD_FX => Instance ? Instance.hudFX : new ParticleSystem[0];

    /// <summary>
    /// When set, the health and mana bars update their values without the heal, damage and ready effects.
    /// </summary>
    public static bool StatsDisabled => Instance && Instance.statsDisabled;

    /// <summary>
    /// Videos ship in StreamingAssets under the file name of their clip, so they are played from a URL.
    /// </summary>
    public static string GetStreamingAssetPath(VideoClip clip)
    {
        string fileName = string.IsNullOrEmpty(clip.originalPath) ? clip.name : Path.GetFileName(clip.originalPath);
        return Path.Combine(Application.streamingAssetsPath, fileName);
    }
}
