/*
 * Picks which screen dimension the sibling CanvasScaler matches, based on whether the screen is
 * wider than 16:9. It applies this once in Start and again on every DisplaySettingsChangedEvent
 * until the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(CanvasScaler))]
public class AdaptiveCanvasScaler : MonoBehaviour
{
    /// <summary>
    /// Only the ratio of these two numbers matters, which is 16 / 9 ≈ 1.778.
    /// </summary>
    private readonly Vector2 _referenceAspect = new Vector2(16, 9);

    // =========================================================
    // UNITY
    // =========================================================

    void Start()
    {
        // The handler does not read its event argument, so passing null applies the current screen
        // shape straight away.
        OnDisplaySettingsChange(null);
        EventCenter.AddListener<DisplaySettingsChangedEvent>(OnDisplaySettingsChange);
    }

    void OnDestroy()
    {
        EventCenter.RemoveListener<DisplaySettingsChangedEvent>(OnDisplaySettingsChange);
    }

    // =========================================================
    // HANDLERS
    // =========================================================

    void OnDisplaySettingsChange(DisplaySettingsChangedEvent e)
    {
        var scaler = GetComponent<CanvasScaler>();

        float currentRatio   = (float)Screen.width / Screen.height;
        float referenceRatio = _referenceAspect.x / _referenceAspect.y;

        // A 21:9 screen gives 2.333, which is above 1.778, so the scaler matches height (1). A 4:3
        // screen gives 1.333, so it matches width (0). An exactly 16:9 screen falls to 0.
        scaler.matchWidthOrHeight = currentRatio > referenceRatio ? 1f : 0f;
    }
}
