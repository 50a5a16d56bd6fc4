// Part of the NodeCanvas stand-in: the conversions a blackboard variable allows when it is read or written
// as another type (GameObject and its components, a component of a GameObject, Vector2 and Vector3, numbers).
using System;
using UnityEngine;

namespace NodeCanvas.Framework
{
    internal static class ValueConversion
    {
        public static T To<T>(object value)
        {
            if (value is T same)
            {
                return same;
            }
            if (value == null)
            {
                return default;
            }
            object converted = Convert(value, typeof(T));
            return converted is T result ? result : default;
        }

        private static object Convert(object value, Type type)
        {
            if (type == typeof(GameObject) && value is Component component)
            {
                return component ? component.gameObject : null;
            }
            if (type == typeof(Transform) && value is GameObject gameObject)
            {
                return gameObject ? gameObject.transform : null;
            }
            if (type == typeof(Transform) && value is Component other)
            {
                return other ? other.transform : null;
            }
            if (typeof(Component).IsAssignableFrom(type) && value is GameObject owner)
            {
                return owner ? owner.GetComponent(type) : null;
            }
            if (type == typeof(Vector2) && value is Vector3 v3)
            {
                return (Vector2)v3;
            }
            if (type == typeof(Vector3) && value is Vector2 v2)
            {
                return (Vector3)v2;
            }
            if (type.IsPrimitive && value is IConvertible)
            {
                try
                {
                    return System.Convert.ChangeType(value, type);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }
    }
}
