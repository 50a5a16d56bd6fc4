/*
 * Rounds the object's world X and Y to whole units each frame, setting Z to zero.
 */
using UnityEngine;

public class SnapToGird : MonoBehaviour
{
    void Update()
    {
        var curPos = transform.position;

        transform.position = new Vector2(Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y));
    }
}
