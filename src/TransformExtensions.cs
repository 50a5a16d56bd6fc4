using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers on transforms and the components and objects under them.
/// </summary>
public static class TransformExtensions
{
    public static List<Transform> GetAllDirectChildren(this Transform t)
    {
        var children = new List<Transform>(t.childCount);
        for (int i = 0; i < t.childCount; i++)
        {
            children.Add(t.GetChild(i));
        }
        return children;
    }

    public static List<GameObject> GetAllDirectChildrenGameObjects(this Transform t)
    {
        var children = new List<GameObject>(t.childCount);
        for (int i = 0; i < t.childCount; i++)
        {
            children.Add(t.GetChild(i).gameObject);
        }
        return children;
    }

    public static void DestroyAllChildren(this Transform t)
    {
        for (int i = t.childCount - 1; i >= 0; i--)
        {
            var child = t.GetChild(i);
            child.SetParent(null);
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Every T on the transform's children and their children, including inactive ones, without the transform's own.
    /// </summary>
    public static List<T> FindComponentsInChildren<T>(this Transform t)
    {
        var found = new List<T>(t.GetComponentsInChildren<T>(true));
        found.RemoveAll(c => (c as Component)?.transform == t);
        return found;
    }

    /// <summary>
    /// GetComponent that logs an error when the component is missing.
    /// </summary>
    public static T GetRequiredComponent<T>(this Component c) where T : Component
    {
        var component = c.GetComponent<T>();
        if (!component)
        {
            Debug.LogError($"{c.name} has no required {typeof(T).Name}");
        }
        return component;
    }

    /// <summary>
    /// Faces right for a positive direction and left for a negative one by the sign of the local X scale.
    /// </summary>
    public static void Face(this Transform t, float direction)
    {
        if (direction == 0)
        {
            return;
        }
        var scale = t.localScale;
        scale.x = Mathf.Abs(scale.x) * Mathf.Sign(direction);
        t.localScale = scale;
    }

    /// <summary>
    /// Mirrors the transform horizontally.
    /// </summary>
    public static void FlipX(this Transform t)
    {
        var scale = t.localScale;
        scale.x = -scale.x;
        t.localScale = scale;
    }

    public static void Shake(this Transform t, int shakeCount = 9, int ticksBetweenShakes = 2, Action callback = null,
        bool unscaledTime = false)
    {
        Shaker.ShakeOnePixelRadius(t, shakeCount, ticksBetweenShakes, callback, 0f, unscaledTime);
    }

    public static void Shake(this Transform t, AnimationCurve curve, float duration, float strength = 1f,
        Action callback = null, bool unscaledTime = false)
    {
        Shaker.ShakeWithRadiusFromCurve(t, curve, duration, strength, unscaledTime, callback);
    }

    public static void Shake(this SpriteRenderer renderer, int shakeCount, int ticksBetweenShakes)
    {
        Shaker.ShakeOnePixelRadius(renderer, shakeCount, ticksBetweenShakes);
    }

    /// <summary>
    /// A prefab asset belongs to no scene.
    /// </summary>
    public static bool IsAPrefab(this GameObject go) => !go.scene.IsValid();
}
