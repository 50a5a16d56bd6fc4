using UnityEngine;

/// <summary>
/// Cinematic mode is on while any of these is enabled: the player's look up/down camera and the interaction prompts
/// stay out of the shot.
/// </summary>
public class CinematicModeController : MonoBehaviour
{
    private static int _enabledCount;

    public static bool Active => _enabledCount > 0;

    private void OnEnable()
    {
        _enabledCount++;
    }

    private void OnDisable()
    {
        _enabledCount--;
    }
}
