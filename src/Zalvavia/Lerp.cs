/*
 * Chooses, once per closed type T, the Unity lerp that Tween<T> uses to blend its start and end
 * values. Only float, Vector2, Vector3 and Color are supported.
 */
using System;
using UnityEngine;

namespace Zalvavia {
    /// <summary>
    /// Lerp a value. Use with extreme care as the implementations might not be what you expect.
    /// </summary>
    public static class Lerp<T> where T : struct {
        public static readonly Func<T, T, float, T> LerpFunction;

        static Lerp() {
            if(typeof(T) == typeof(float)) {
                // The double cast through object turns the concrete delegate into Func<T, T,
                // float, T>. It is valid only because this branch has just proved that T is float.
                LerpFunction = (Func<T, T, float, T>)(object)new Func<float, float, float, float>(Mathf.Lerp);
            } else if(typeof(T) == typeof(Vector2)) {
                LerpFunction = (Func<T, T, float, T>)(object)new Func<Vector2, Vector2, float, Vector2>(Vector2.Lerp);
            } else if(typeof(T) == typeof(Vector3)) {
                LerpFunction = (Func<T, T, float, T>)(object)new Func<Vector3, Vector3, float, Vector3>(Vector3.Lerp);
            } else if(typeof(T) == typeof(Color)) {
                LerpFunction = (Func<T, T, float, T>)(object)new Func<Color, Color, float, Color>(Color.Lerp);
            } else {
                // Because this throws in a static constructor, the first use of an unsupported T
                // fails with a TypeInitializationException.
                throw new NotSupportedException($"Lerp not implemented for type {typeof(T)}");
            }
        }
    }
}
