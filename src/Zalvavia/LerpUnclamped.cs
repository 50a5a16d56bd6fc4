/*
 * Chooses, once per closed type T, the unclamped lerp that Tween<T> uses for every frame before
 * the last, so curve values outside [0, 1] extrapolate.
 */
using System;
using UnityEngine;

namespace Zalvavia {
    /// <summary>
    /// Lerp a value, but do not clamp time to [0, 1].
    /// </summary>
    public static class LerpUnclamped<T> where T : struct {
        public static readonly Func<T, T, float, T> LerpFunction;

        static LerpUnclamped() {
            if(typeof(T) == typeof(float)) {
                // Unclamped means 0 to 10 at t = 1.5 gives 15, not 10. Curves such as
                // EaseOutOvershoot rely on this to pass beyond the end value.
                LerpFunction = (Func<T, T, float, T>)(object)new Func<float, float, float, float>(Mathf.LerpUnclamped);
            } else if(typeof(T) == typeof(Vector2)) {
                LerpFunction = (Func<T, T, float, T>)(object)new Func<Vector2, Vector2, float, Vector2>(Vector2.LerpUnclamped);
            } else if(typeof(T) == typeof(Vector3)) {
                LerpFunction = (Func<T, T, float, T>)(object)new Func<Vector3, Vector3, float, Vector3>(Vector3.LerpUnclamped);
            } else if(typeof(T) == typeof(Color)) {
                LerpFunction = (Func<T, T, float, T>)(object)new Func<Color, Color, float, Color>(Color.LerpUnclamped);
            } else {
                throw new NotSupportedException($"LerpUnclamped not implemented for type {typeof(T)}");
            }
        }
    }
}
