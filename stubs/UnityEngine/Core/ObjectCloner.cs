// Stand-in for the copying behind UnityEngine.Object.Instantiate (Unity engine): clones a GameObject tree with its
// components. Fields are copied as Unity serializes them: for the game's classes public and [SerializeField] fields
// (the others keep their initial values); for the stand-ins' own classes every field. References to objects inside the
// cloned tree point to their clones, other references are kept; lists, arrays and serializable classes are copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class ObjectCloner
    {
        private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxDepth = 10;
        private static readonly Assembly StubAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                object copy = CreateInstance(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                var result = (Object)copy;
                result.name = original.name + "(Clone)";
                if (result is ScriptableObject so) Engine.RegisterScriptableObject(so);
                return result;
            }

            GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
            Object clone = null;
            Engine.Build(() =>
            {
                var pairs = new List<(Component, Component)>();
                GameObject root = CloneTree(srcRoot, map, pairs);
                root.name = srcRoot.name + "(Clone)";
                foreach ((Component src, Component dst) in pairs) CopyFields(src, dst, map, 0);

                Transform st = srcRoot.transform;
                Transform rt = root.transform;
                if (parent != null && !worldPositionStays && position == null)
                {
                    rt.SetParent(parent, false);
                }
                else
                {
                    rt.localPosition = st.position;
                    rt.localRotation = st.rotation;
                    rt.localScale = st.lossyScale;
                    if (parent != null) rt.SetParent(parent, true);
                }
                if (position != null)
                {
                    rt.position = position.Value;
                    rt.rotation = rotation ?? Quaternion.identity;
                }
                root.RefreshTree();
                clone = original is GameObject ? root : (Object)map[original];
            });
            return clone;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            Transform st = src.transform;
            Transform nt;
            if (st is RectTransform srcRect)
            {
                var rect = new RectTransform();
                rect.CopyRectFrom(srcRect);
                nt = rect;
            }
            else
            {
                nt = new Transform();
            }
            nt.CopyLocalFrom(st);
            var go = new GameObject(src.name, nt)
            {
                tag = src.tag,
                layer = src.layer,
                isStatic = src.isStatic,
            };
            go.SetActiveRaw(src.activeSelf);
            map[src] = go;
            map[st] = nt;
            foreach (Component c in src._components.ToArray())
            {
                if (c is Transform || c._destroyed) continue;
                var copy = (Component)CreateInstance(c.GetType());
                go.AttachComponent(copy);
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledRaw(b.enabled);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in st._children)
            {
                GameObject childCopy = CloneTree(child._gameObject, map, pairs);
                childCopy.transform._parent = nt;
                nt._children.Add(childCopy.transform);
            }
            return go;
        }

        private static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (Exception)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        private static bool IsCoreBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform);
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && !IsCoreBase(t); t = t.BaseType)
            {
                bool stub = t.Assembly == StubAssembly;
                foreach (FieldInfo f in t.GetFields(DeclaredInstance))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!stub)
                    {
                        bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(SerializeReference), false);
                        if (!serialized || f.IsInitOnly || !IsSerializableType(f.FieldType, f.IsDefined(typeof(SerializeReference), false))) continue;
                    }
                    if (TryCopyValue(f.GetValue(src), stub, map, depth, out object value)) f.SetValue(dst, value);
                }
            }
        }

        private static bool IsSerializableType(Type type, bool byReference)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            if (typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), byReference);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(type.GetGenericArguments()[0], byReference);
            if (byReference) return true;
            if (type.Assembly == StubAssembly) return true;
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsInterface;
        }

        private static bool TryCopyValue(object value, bool stub, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = value;
            // A null field stays null in the clone; Unity's serializer instead gives a null field
            // holding a serializable class, list or array (without SerializeReference) a fresh
            // empty value.
            if (value == null) return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out object mapped)) copy = mapped;
                return true;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string || value is Delegate || value is Type || value is MemberInfo) return true;
            // An object reached twice through the cloned fields maps to the one copy, so shared
            // references stay shared; Unity serializes plain serializable classes by value, so two
            // fields that shared one instance get separate copies.
            if (map.TryGetValue(value, out object seen))
            {
                copy = seen;
                return true;
            }
            if (depth >= MaxDepth) return stub;

            if (value is Array array)
            {
                if (array.Rank != 1) return stub;
                Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = newArray;
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryCopyValue(array.GetValue(i), stub, map, depth + 1, out object item)) newArray.SetValue(item, i);
                }
                copy = newArray;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (object element in (IList)value)
                {
                    list.Add(TryCopyValue(element, stub, map, depth + 1, out object item) ? item : null);
                }
                copy = list;
                return true;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System"))
            {
                if (!stub) return false;
                // Other collections of the stand-ins: a shallow copy of the same kind.
                if (value is ICollection)
                {
                    try
                    {
                        copy = Activator.CreateInstance(type, value);
                    }
                    catch (Exception)
                    {
                        copy = value;
                    }
                }
                return true;
            }
            if (type.Assembly == StubAssembly || type.IsDefined(typeof(SerializableAttribute), false))
            {
                object instance = CreateInstance(type);
                map[value] = instance;
                CopyFields(value, instance, map, depth + 1);
                copy = instance;
                return true;
            }
            return stub;
        }
    }
}
