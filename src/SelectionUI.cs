/*
 * Exposes one static selection indicator that forwards each call to one of three components on the
 * singleton instance, chosen by a static IndicatorType. SetType only records the type. Visibility
 * changes when Shown is set, or a frame after Start through the coroutine, and both activate just
 * the matching component. The forwarding methods do nothing for None and throw for a value outside
 * the enum.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectionUI : Singleton<SelectionUI>
{
    [SerializeField] private SelectionUIMarker marker;
    [SerializeField] private SelectionUIItemFrame itemFrame;
    [SerializeField] private SelectionUIDownArrow downArrow;

    /// <summary>
    /// Static, so it persists across instances and can be set without touching Instance.
    /// </summary>
    private static IndicatorType _type = IndicatorType.None;

    /// <summary>
    /// No component changes here; the new type takes effect when Shown is next set to true.
    /// </summary>
    public static void SetType(IndicatorType type) => _type = type;

    private void Start()
    {
        StartCoroutine(ApplyTypeNextFrame());
    }

    /// <summary>
    /// Reads the active flag of the component matching _type; None always reads false.
    /// </summary>
    public static bool Shown
    {
        get
        {
            switch (_type)
            {
                case IndicatorType.None:
                    return false;
                case IndicatorType.ItemFrame:
                    return Instance.itemFrame.Shown;
                case IndicatorType.Marker:
                    return Instance.marker.Shown;
                case IndicatorType.DownArrow:
                    return Instance.downArrow.Shown;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
        set
        {
            // True activates only the component matching _type and deactivates the other two, so
            // with None all three end up hidden.
            if (value)
            {
                //instead of handling this as part of the SetType method, we have to handle it here to ensure Start of this is defined.
                Instance.marker.Shown = _type == IndicatorType.Marker;
                Instance.itemFrame.Shown = _type == IndicatorType.ItemFrame;
                Instance.downArrow.Shown = _type == IndicatorType.DownArrow;
            }
            else
            {
                Instance.marker.Shown = false;
                Instance.itemFrame.Shown = false;
                Instance.downArrow.Shown = false;
            }
        }
    }

    public static void InitToCurrentSelection()
    {
        // Returns when there is no EventSystem, nothing is selected, or the selected object's
        // transform is not a RectTransform.
        if (!(EventSystem.current?.currentSelectedGameObject?.transform is RectTransform rt)) return;
        
        switch (_type)
        {
            case IndicatorType.ItemFrame:
                Instance.itemFrame.InitToPosition(rt);
                break;
            case IndicatorType.Marker:
                Instance.marker.InitToPosition(rt);
                break;
            case IndicatorType.DownArrow:
                Instance.downArrow.InitToPosition(rt);
                break;
            case IndicatorType.None:
                return;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    public enum IndicatorType
    {
        None,
        ItemFrame,
        Marker,
        DownArrow
    }

    /// <summary>
    /// Places the indicator on the target at once, whereas MoveTo lets the component animate there.
    /// </summary>
    public static void InitToPosition(RectTransform buttonRectTransform)
    {
        switch (_type)
        {
            case IndicatorType.ItemFrame:
                Instance.itemFrame.InitToPosition(buttonRectTransform);
                break;
            case IndicatorType.Marker:
                Instance.marker.InitToPosition(buttonRectTransform);
                break;
            case IndicatorType.DownArrow:
                Instance.downArrow.InitToPosition(buttonRectTransform);
                break;
            case IndicatorType.None:
                return;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Parks the active indicator far outside the screen.
    /// </summary>
    public static void InitOutsideScreen()
    {
        switch (_type)
        {
            case IndicatorType.ItemFrame:
                Instance.itemFrame.InitOutsideScreen();
                break;
            case IndicatorType.Marker:
                Instance.marker.InitOutsideScreen();
                break;
            case IndicatorType.DownArrow:
                Instance.downArrow.InitOutsideScreen();
                break;
            case IndicatorType.None:
                return;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    public static void MoveTo(RectTransform buttonRectTransform)
    {
        switch (_type)
        {
            case IndicatorType.ItemFrame:
                Instance.itemFrame.MoveTo(buttonRectTransform);
                break;
            case IndicatorType.Marker:
                Instance.marker.MoveTo(buttonRectTransform);
                break;
            case IndicatorType.DownArrow:
                Instance.downArrow.MoveTo(buttonRectTransform);
                break;
            case IndicatorType.None:
                return;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }
    
    /// <summary>
    /// Applies the stored type one frame after Start, activating only the matching component.
    /// </summary>
    IEnumerator ApplyTypeNextFrame()
    {
        yield return null; //wait for the next frame
        Instance.marker.Shown = _type == IndicatorType.Marker;
        Instance.itemFrame.Shown = _type == IndicatorType.ItemFrame;
        Instance.downArrow.Shown = _type == IndicatorType.DownArrow;
    }
}
