/*
 * Draws a particle marker at the left edge of the selected UI button and glides it toward each new
 * selection in LateUpdate, using unscaled time. All markers share two statics: the main canvas
 * transform set in Awake, and a one-shot flag that makes the next MoveTo snap instead of glide.
 * Showing plays the particles, and hiding stops and clears them.
 */
using UnityEngine;

public class SelectionUIMarker : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem particles;
    [SerializeField]
    private ParticleSystem changeFX;

    /// <summary>
    /// Both statics are shared by every marker; the canvas transform is overwritten by each
    /// marker's Awake.
    /// </summary>
    private static Transform _mainCanvasTransform;
    private static bool _nextSelectionIsInstant = false;
    private RectTransform _targetRect;

    private RectTransform Transform { get { return (RectTransform)transform; } }

    public bool Shown
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            if (!value)
            {
                // Particles are cleared before deactivating, so re-showing does not resume old
                // particles.
                particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                changeFX.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }

            gameObject.SetActive(value);
            if (value)
            {
                particles.Play();
            }
        }
    }

    /// <summary>
    /// Returns a point in the main canvas's local space, not world space; it is assigned to
    /// localPosition, so the marker's parent is assumed to share that space.
    /// </summary>
    private Vector2 GetLeftCenterInCanvas(RectTransform buttonRectTransform)
    {
        var worldCorners = new Vector3[4];
        buttonRectTransform.GetWorldCorners(worldCorners);
        // Unity returns the corners as bottom-left, top-left, top-right and bottom-right, so
        // averaging the first two gives the middle of the left edge.
        var leftCenterWorld = (worldCorners[0] + worldCorners[1]) * 0.5f;

        // A null camera in both calls takes the world position as screen pixels, which holds for a
        // Screen Space - Overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)_mainCanvasTransform,
            RectTransformUtility.WorldToScreenPoint(null, leftCenterWorld), null, out var localPoint);

        return localPoint;
    }

    private void LateUpdate()
    {
        if (Shown && _targetRect)
        {
            // Vector2.Lerp clamps t to between 0 and 1, so at 60 fps the marker closes half the
            // gap each frame, and below 30 fps it snaps. Unscaled time keeps it moving while
            // timeScale is 0.
            Transform.localPosition = Vector2.Lerp(Transform.localPosition,
                GetLeftCenterInCanvas(_targetRect), 30f * Time.unscaledDeltaTime);
        }
    }

    public void InitToPosition(RectTransform buttonRectTransform)
    {
        _targetRect = buttonRectTransform;
        particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        changeFX.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        Transform.localPosition = GetLeftCenterInCanvas(_targetRect);
        particles.Play();
        changeFX.Play();
    }

    public void InitOutsideScreen()
    {
        particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        changeFX.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        // The marker stays parked here only while it is hidden or has no target; otherwise
        // LateUpdate pulls it back to the target.
        Transform.localPosition = new Vector3(-99999, -99999, -99999);
    }

    public void MoveTo(RectTransform buttonRectTransform)
    {
        // The flag is cleared on first use, so only one MoveTo, on any marker, snaps.
        if (_nextSelectionIsInstant)
        {
            _nextSelectionIsInstant = false;
            InitToPosition(buttonRectTransform);
            return;
        }

        _targetRect = buttonRectTransform;
        changeFX.Play();
    }

    private void Awake()
    {
        _mainCanvasTransform = CanvasUtility.MainCanvas.transform;
    }

    public static void MakeNextSelectionInstant()
    {
        _nextSelectionIsInstant = true;
    }
}
