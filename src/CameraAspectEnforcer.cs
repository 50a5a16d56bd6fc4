/*
 * Keeps the attached camera's viewport between 16:10 and 16:9 by shrinking its normalized rect and
 * centering it, which leaves bars at the edges. Rescaling runs at start, again two frames later,
 * on a display-settings event, and whenever Update sees a screen size different from the cached
 * one.
 */
using System.Collections;
using UnityEngine;

[ExecuteAlways]
public class CameraAspectEnforcer : MonoBehaviour
{
    int _screenSizeX;
    int _screenSizeY;
    Camera _cam;

    const float MinAspect = 1.6f;       // 16:10
    const float MaxAspect = 1.7777778f; // 16:9

    void RescaleCamera(DisplaySettingsChangedEvent e)
    {
        float w = Screen.width;
        float h = Screen.height;
        float aspect = w / h;

        // Clamp to [1.6, 1.7777] using letterbox/pillarbox
        if (aspect >= MinAspect && aspect <= MaxAspect)
        {
            _cam.rect = new Rect(0, 0, 1, 1);
        }
        else if (aspect < MinAspect)
        {
            // Too tall -> letterbox (horizontal bars top/bottom)
            float scale = aspect / MinAspect;
            // Example: a 4:3 screen (1.333) gives scale 0.833, so the viewport is 0.833 high with
            // 0.083 bars above and below.
            _cam.rect = new Rect(0, (1 - scale) * 0.5f, 1, scale);
        }
        else
        {
            // Too wide -> pillarbox (vertical bars left/right)
            float scale = MaxAspect / aspect;
            _cam.rect = new Rect((1 - scale) * 0.5f, 0, scale, 1);
        }

        // Caching the size stops Update from rescaling again until the screen size changes.
        _screenSizeX = Screen.width;
        _screenSizeY = Screen.height;
    }

    void OnPreRender() { GL.Clear(true, true, Color.black); }

    private void Awake()
    {
        _cam = GetComponent<Camera>();
    }

    private IEnumerator Start()
    {
        EventCenter.AddListener<DisplaySettingsChangedEvent>(RescaleCamera);
        // The event argument is never read, so null is passed.
        RescaleCamera(null);
        yield return null;
        yield return null;
        RescaleCamera(null);

    }

    private void Update()
    {
        if (Screen.width != _screenSizeX || Screen.height != _screenSizeY)
        {
            RescaleCamera(null);
        }
    }
}
