using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


[RequireComponent(typeof(ScrollRect))]
public class AutoScrollRect : MonoBehaviour
{
    [SerializeField]
    int visibleButtons = 6;

    [SerializeField]
    RectTransform viewport;

    [SerializeField]
    RectTransform content;

    [SerializeField] Image canScrollBottomArrow;
    [SerializeField] Image canScrollTopArrow;

    ScrollRect             _scrollRect;
    VerticalLayoutGroup    _verticalLayoutGroup;
    float                  _timeOpened;
    float                  _targetY;
    int                    _firstVisibleIndex;
    int                    _lastVisibleIndex;


    void Awake()
    {
        _scrollRect          = GetComponent<ScrollRect>();
        _verticalLayoutGroup = content.GetComponent<VerticalLayoutGroup>();
    }


    void OnDisable()
    {
        // Resets to the top so the list opens at its first item next time.
        _scrollRect.verticalNormalizedPosition = 1f;
    }


    void EnforceTopPosition()
    {
        // Stopped both before and after the reset so leftover inertia cannot move the content
        // again.
        _scrollRect.StopMovement();
        _scrollRect.verticalNormalizedPosition = 1f;
        _scrollRect.StopMovement();
    }
    

    void OnEnable()
    {
        _timeOpened = Time.realtimeSinceStartup;

        canScrollTopArrow.enabled    = false;
        canScrollBottomArrow.enabled = false;

        // Waits one frame so the layout and selection can settle after enabling.
        ForceRebuild(instant: false);
    }


    public void ForceRebuild(bool instant)
    {
        StartCoroutine(Do());
        IEnumerator Do()
        {
            if (!instant)
                yield return null;
            else
                Canvas.ForceUpdateCanvases();

            EnforceTopPosition();

            var currentGameObject = EventSystem.current?.currentSelectedGameObject;

            if (currentGameObject == null)
                yield break;

            var rt = currentGameObject.GetComponent<RectTransform>();

            if (rt == null || !rt.IsChildOf(content))
                yield break;

            DetermineTargetY(rt);

            content.anchoredPosition = new Vector2(
                content.anchoredPosition.x,
                _targetY
            );

            Canvas.ForceUpdateCanvases();

            // Repeats after one frame because the layout may change size after the first pass.
            yield return null;

            EnforceTopPosition();

            DetermineTargetY(rt);

            content.anchoredPosition = new Vector2(
                content.anchoredPosition.x,
                _targetY
            );

            Canvas.ForceUpdateCanvases();
        }
    }

    void Update()
    {
        var currentGameObject = EventSystem.current?.currentSelectedGameObject;

        if (currentGameObject == null)
            return;

        var selected = currentGameObject.GetComponent<RectTransform>();

        if (selected == null || !selected.IsChildOf(content))
            return;

        DetermineTargetY(selected);

        // Moves 15 × unscaled delta of the remaining distance each frame, about 25% at 60 fps, so
        // menus still scroll while paused.
        content.anchoredPosition = Vector2.Lerp(
            content.anchoredPosition,
            new Vector2(content.anchoredPosition.x, _targetY),
            15f * Time.unscaledDeltaTime
        );

        // Arrows stay hidden for the first 0.05 s after opening, while the first visible index
        // still reflects the old position.
        if (_timeOpened + 0.05f < Time.realtimeSinceStartup)
        {
            if (canScrollTopArrow)
            {
                // if the item count exceeds the maximum visible buttons and we are scrolled down
                canScrollTopArrow.enabled = content.childCount > visibleButtons &&
                                            _firstVisibleIndex > 0;
            }

            if (canScrollBottomArrow)
            {
                // if the item count exceeds the maximum visible buttons and the last visible button is not the last one
                canScrollBottomArrow.enabled = content.childCount > visibleButtons &&
                                               _lastVisibleIndex < content.childCount - 1;
            }
        }
    }


    //
    // Determines the content’s target Y so that the given 'target'
    // appears at the top of the viewport—but only if it is above the
    // currently visible content. If 'target' is halfway-visible at the
    // bottom, go ahead and prepare to scroll it into view at the top.
    // 
    void DetermineTargetY(RectTransform target)
    {
        // Basic sanity checks
        int childCount = content.childCount;

        if (childCount == 0)
        {
            return;
        }

        // Identify the target’s index within the content
        int targetIndex = target.GetSiblingIndex();

        // Decide how many items we actually show at once
        int totalVisibleItems = Mathf.Min(visibleButtons, childCount);

        // Figure out which items are currently visible:
        //      _firstVisibleIndex = the leftmost (or topmost) item index visible
        //      _lastVisibleIndex  = the rightmost (or bottommost) item index visible
        // 
        _firstVisibleIndex = GetFirstVisibleIndex();
        // e.g. first 3 with 6 visible gives last 8; near the end this can point past the final
        // child.
        _lastVisibleIndex  = _firstVisibleIndex + totalVisibleItems - 1;

        // Default step to where we already are
        int indexAtTop = _firstVisibleIndex;

        // If the target is above our current viewport, move step up to the target
        // so it becomes fully visible at the top
        if (targetIndex < _firstVisibleIndex)
        {
            indexAtTop = targetIndex;
        }
        // If the target is below our visible range, move step down so that
        // the target ends up visible at the bottom
        else if (targetIndex > _lastVisibleIndex)
        {
            // e.g. target 9 with 6 visible puts index 4 at the top, so the target sits at the
            // bottom.
            indexAtTop = targetIndex - totalVisibleItems + 1;
        }

        // Clamp our final choice of step so it doesn’t exceed the total
        // number of items we can realistically display
        int maxStep = Mathf.Max(0, childCount - totalVisibleItems);
        
        // e.g. 10 children with 6 visible clamp the top index to 0–4.
        indexAtTop = Mathf.Clamp(indexAtTop, 0, maxStep);

        // Measure the actual height (or width) of a single child in the layout
        float childHeight = content.GetChild(0).GetComponent<RectTransform>().rect.height;
        
        // The layout group's spacing between items
        float spacing  = _verticalLayoutGroup.spacing;

        // Total spacing used for each “step” as we move 'indexInStep' up or down
        float step = childHeight + spacing;

        // Determine the ideal Y so that 'indexInStep' lands at the top
        _targetY = GetAlignedPositionForIndex(indexAtTop, step);
    }

    // 
    // This method returns which child index is currently at the top
    // of the viewport, by comparing distances of each child’s 'rect.yMax'
    // to the viewport’s top boundary.
    // 
    int GetFirstVisibleIndex()
    {
        // World space of the viewport’s top boundary
        Vector3 viewportTop = viewport.TransformPoint(
            new Vector3(0, viewport.rect.yMax, 0)
        );

        // Convert that world-space “viewport top” into the content’s
        // local space, so we can compare positions in the same coordinate system
        Vector3 viewportTopInContentSpace = content.InverseTransformPoint(viewportTop);

        int   closestIndex    = 0;
        float smallestDiff = float.MaxValue;

        // For each child, we check how far its local 'yMax' differs from
        // the viewport’s top in the same coordinate system
        for (int i = 0; i < content.childCount; i++)
        {
            RectTransform child = (RectTransform)content.GetChild(i);

            // World-space of child’s top edge
            Vector3 childTop = child.TransformPoint(
                new Vector3(0, child.rect.yMax, 0)
            );

            // Transform that to content space
            Vector3 childTopInContentSpace = content.InverseTransformPoint(childTop);

            // Compare how close child’s top is to the viewport’s top
            float difference = Mathf.Abs(childTopInContentSpace.y - viewportTopInContentSpace.y);

            if (difference < smallestDiff)
            {
                smallestDiff = difference;
                closestIndex = i;
            }
        }

        return closestIndex;
    }

    // 
    // Calculates the final Y position needed for:
    //     (content.anchoredPosition.y - offset) + (index * stepSize)
    // to make the child at that 'index' appear exactly at the viewport top.
    // 
    float GetAlignedPositionForIndex(int index, float step)
    {
        // Take child 0 as a reference for the “stacked height” offsets
        RectTransform referenceItem = (RectTransform)content.GetChild(0);

        // Viewport’s top edge in world space
        Vector3 viewportTop = viewport.TransformPoint(
            new Vector3(0, viewport.rect.yMax, 0)
        );

        // The reference item’s top edge in world space
        Vector3 itemTop = referenceItem.TransformPoint(
            new Vector3(0, referenceItem.rect.yMax, 0)
        );

        // Convert both to the content’s local space
        float viewportTopInContentSpace = content.InverseTransformPoint(viewportTop).y;
        float itemTopInContentSpace     = content.InverseTransformPoint(itemTop).y;

        // 'offset' is how far item0's local Y is from the viewport’s top
        float offset = itemTopInContentSpace - viewportTopInContentSpace;

        // The current offset of child 0 from the viewport top, plus index × step, gives the
        // content Y that aligns that index with the top.
        return (content.anchoredPosition.y - offset) + (index * step);
    }
}
