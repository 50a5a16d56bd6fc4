/*
 * Keeps an arrow indicator at the top edge of a target rect, working in the main canvas's local
 * space. InitToPosition snaps the arrow there. MoveTo only swaps the target, and Update follows it
 * each frame while the arrow is shown.
 */
using Zalvavia;
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectionUIDownArrow : MonoBehaviour
{
    /// <summary>
    /// Static and assigned in Start, so all instances share it and it stays null until some
    /// instance's Start has run.
    /// </summary>
    private static Transform _mainCanvasTransform;

    private RectTransform Transform => (RectTransform)transform;

    private RectTransform _targetRect;

    public bool Shown
    {
        get => gameObject.activeSelf;
        set => gameObject.SetActive(value);
    }

    private Vector2 CalcFinalPosition(RectTransform buttonRectTransform)
    {
        Vector3 pos = buttonRectTransform.transform.position;
        Vector2 sizedown = _mainCanvasTransform.InverseTransformPoint(pos);
        // Half the target's height in canvas-local scale, added to lift the arrow to the top edge.
        float offset = (buttonRectTransform.rect.height * 0.5f) * buttonRectTransform.lossyScale.y / _mainCanvasTransform.lossyScale.y;
        pos = sizedown.PlusY(offset);
        return pos;
    }

    private void Update()
    {
        if (!Shown) return;

        if (!_targetRect) return;
        
        Vector2 target = CalcFinalPosition(_targetRect);
        // Within 10 units the arrow snaps to the target. Otherwise it covers 30 × unscaled delta
        // of the remaining gap each frame, about half at 60 fps, and keeps moving while game time
        // is stopped.
        if (Vector2.Distance(Transform.localPosition, target) < 10)
        {
            Transform.localPosition = target;
            return;
        }
        
        Transform.localPosition = Vector2.Lerp(Transform.localPosition, CalcFinalPosition(_targetRect), 30 * Time.unscaledDeltaTime);

    }

    public void InitToPosition(RectTransform buttonRectTransform)
    {
        _targetRect = buttonRectTransform;
        Transform.localPosition = CalcFinalPosition(_targetRect);
    }

    public void InitOutsideScreen()
    {
        // Only moves the arrow; the target is kept, so Update still follows it while shown.
        Transform.localPosition = new Vector3(-99999, -99999, -99999);
    }

    public void MoveTo(RectTransform buttonRectTransform)
    {
        _targetRect = buttonRectTransform;
    }

    private void Start()
    {
        _mainCanvasTransform = CanvasUtility.MainCanvas.transform;
    }
}
