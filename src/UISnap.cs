/*
 * Moves a RectTransform's local position onto the pixel grid. Odd sizes snap to half units, so a
 * centered rect's edges land on whole pixels. Even sizes snap to whole units. ExecuteAlways lets
 * this also run in edit mode.
 */
using UnityEngine;
[ExecuteAlways]
[RequireComponent(typeof(RectTransform))]
public class UISnap : MonoBehaviour
{
    public void Snap()
    {
        RectTransform rectTransform = (RectTransform)transform;
        Vector3 currentPosition = rectTransform.localPosition;
        
        float width = rectTransform.rect.width;
        float height = rectTransform.rect.height;

        // The width and height are rounded to whole pixels before the odd or even test, so 100.6
        // counts as 101, which is odd.
        bool isWidthOdd = Mathf.RoundToInt(width) % 2 != 0;
        bool isHeightOdd = Mathf.RoundToInt(height) % 2 != 0;

        float roundedX = Mathf.Round(currentPosition.x);
        float roundedY = Mathf.Round(currentPosition.y);

        float snappedX = roundedX;
        float snappedY = roundedY;

        // Width 101 and x 10.3 round to 10. The candidates are 10.5 and 9.5, and 10.5 is nearer,
        // so the edges fall at -40 and 61.
        if (isWidthOdd)
        {
            float offsetXPlus = roundedX + 0.5f;
            float offsetXMinus = roundedX - 0.5f;
            // On a tie the minus side wins, so an exact 10.0 becomes 9.5.
            snappedX = Mathf.Abs(currentPosition.x - offsetXPlus) < Mathf.Abs(currentPosition.x - offsetXMinus) ? offsetXPlus : offsetXMinus;
        }

        if (isHeightOdd)
        {
            float offsetYPlus = roundedY + 0.5f;
            float offsetYMinus = roundedY - 0.5f;
            snappedY = Mathf.Abs(currentPosition.y - offsetYPlus) < Mathf.Abs(currentPosition.y - offsetYMinus) ? offsetYPlus : offsetYMinus;
        }

        rectTransform.localPosition = new Vector3(snappedX, snappedY, currentPosition.z);
    }
}
