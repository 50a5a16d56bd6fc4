using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The window sizes the game offers: each size the display supports, once whatever its refresh rates.
/// </summary>
public static class ResolutionManager
{
    /// <summary>
    /// Width and height, largest first; filled by FetchValidResolutions.
    /// </summary>
    public static readonly List<(int, int)> validResolutions = new List<(int, int)>();

    public static void FetchValidResolutions()
    {
        validResolutions.Clear();
        validResolutions.AddRange(Screen.resolutions
            .Select(r => (r.width, r.height))
            .Distinct()
            .OrderByDescending(r => r.width)
            .ThenByDescending(r => r.height));
    }
}
