using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The game's debug switch and debug drawing. Objects that only show in debug mode register here and are shown or
/// hidden when DebugMode changes; the drawing helpers and the falling damage numbers do nothing outside debug mode.
/// </summary>
public static class ZalvaviaDebug
{
    private static readonly List<DebugObject> _debugObjects = new List<DebugObject>();
    private static bool _debugMode;

    /// <summary>
    /// Setting it shows or hides every registered debug object.
    /// </summary>
    public static bool DebugMode
    {
        get => _debugMode;
        set
        {
            _debugMode = value;
            _debugObjects.RemoveAll(o => o == null);
            foreach (DebugObject debugObject in _debugObjects.ToArray())
            {
                debugObject.SetActive(value);
            }
        }
    }

    /// <summary>
    /// A debug object registered more than once is still shown or hidden once.
    /// </summary>
    public static void RegisterDebugObject(DebugObject debugObject)
    {
        if (!_debugObjects.Contains(debugObject))
        {
            _debugObjects.Add(debugObject);
        }
    }

    public static void UnregisterDebugObject(DebugObject debugObject)
    {
        _debugObjects.Remove(debugObject);
    }

    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
    {
        if (_debugMode)
        {
            Debug.DrawLine(start, end, color, duration);
        }
    }

    /// <summary>
    /// Draws for a single frame.
    /// </summary>
    public static void DrawRay(Vector3 start, Vector3 direction, Color color)
    {
        if (_debugMode)
        {
            Debug.DrawRay(start, direction, color);
        }
    }

    /// <summary>
    /// Draws the outline of the box of the given size around its centre.
    /// </summary>
    public static void DrawBox(Vector2 center, Vector2 size, Color color, float duration)
    {
        Vector2 half = size / 2;
        Vector2 topLeft = new Vector2(center.x - half.x, center.y + half.y);
        Vector2 topRight = center + half;
        Vector2 botRight = new Vector2(center.x + half.x, center.y - half.y);
        Vector2 botLeft = center - half;
        DrawLine(topLeft, topRight, color, duration);
        DrawLine(topRight, botRight, color, duration);
        DrawLine(botRight, botLeft, color, duration);
        DrawLine(botLeft, topLeft, color, duration);
    }

    /// <summary>
    /// Draws a cross of the two diagonals, each reaching size from the centre.
    /// </summary>
    public static void DrawX(Vector2 center, float size, Color color, float duration)
    {
        DrawLine(center + new Vector2(-size, size), center + new Vector2(size, -size), color, duration);
        DrawLine(center + new Vector2(-size, -size), center + new Vector2(size, size), color, duration);
    }

    /// <summary>
    /// Casts as Physics2D.Raycast does, drawing the ray up to the hit point in green, or its full length in red when
    /// nothing was hit.
    /// </summary>
    public static RaycastHit2D Raycast2DAndDraw(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        RaycastHit2D hit = Physics2D.Raycast(origin, direction, distance, layerMask);
        if (hit)
        {
            DrawLine(origin, hit.point, Color.green, 0f);
        }
        else
        {
            DrawLine(origin, origin + direction.normalized * distance, Color.red, 0f);
        }
        return hit;
    }

    /// <summary>
    /// In debug mode, shows the text at the position; it is thrown with the velocity (units per 1/60 s), falls, and
    /// is gone after the duration in seconds.
    /// </summary>
    public static void SpawnFallingText(Vector3 position, string text, Vector2 velocity, float duration)
    {
        if (!_debugMode)
        {
            return;
        }
        var go = new GameObject("FallingText", typeof(RectTransform));
        go.transform.position = position;
        go.AddComponent<TextMeshProUGUI>().text = text;
        var falling = go.AddComponent<FallingText>();
        falling.Velocity = velocity * 60f;
        Object.Destroy(go, duration);
    }

    /// <summary>
    /// Moves a falling debug text under a constant downward pull.
    /// </summary>
    private class FallingText : MonoBehaviour
    {
        private const float Gravity = 600f;

        public Vector2 Velocity;

        private void Update()
        {
            Velocity.y -= Gravity * Time.deltaTime;
            transform.position += (Vector3)(Velocity * Time.deltaTime);
        }
    }
}
