/*
 * Moves a frame indicator onto a target rect, in the main canvas's local space, with a short
 * tween. The tween is created on the first MoveTo and reused afterwards, and Start hides the
 * frame.
 */
using Zalvavia;
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectionUIItemFrame : MonoBehaviour
{
    private Transform _mainCanvasTransform;

    private RectTransform Transform => (RectTransform)transform;

    Tween<Vector2> _moveTween;

    public bool Shown
    {
        get => gameObject.activeSelf;
        // Finalizes any running tween before toggling, so a move in progress is not left half-done
        // across hide and show.
        set
        {
            if(_moveTween) _moveTween.ForceFinalize();
            gameObject.SetActive(value);
        }
    }

    private Vector2 CalcFinalPosition(RectTransform buttonRectTransform)
    {
        return _mainCanvasTransform.InverseTransformPoint(buttonRectTransform.transform.position);

    }
    public void InitToPosition(RectTransform buttonRectTransform)
    {
        Transform.localPosition = CalcFinalPosition(buttonRectTransform);
    }

    public void InitOutsideScreen()
    {
        if(_moveTween) _moveTween.Stop();
        Transform.localPosition = new Vector3(-99999, -99999, 0f);
    }

    public void MoveTo(RectTransform buttonRectTransform)
    {
        Vector2 target = CalcFinalPosition(buttonRectTransform);

        // Reusing the tween restarts it from the current position with progress 0, so a new move
        // made mid-animation continues from where the frame is instead of jumping.
        if (_moveTween)
        {
            _moveTween.start = Transform.localPosition;
            _moveTween.SetCurveToTweenType(TweenType.EaseOutOvershoot);
            _moveTween.end = target;
            _moveTween.unscaledTime = true;
            _moveTween.progress = 0f;
        }
        else
        {
            // Eases out with overshoot over 0.08 s of unscaled time.
            _moveTween = Tween<Vector2>.From(Transform.localPosition).To(target).WithType(TweenType.EaseOutOvershoot).ForTime(0.08f).UnscaledTime();
        }

        Transform.TweenLocalPosition(_moveTween);
    }

    private void Start()
    {
        _mainCanvasTransform = CanvasUtility.MainCanvas.transform;
        Shown = false;
    }
}
