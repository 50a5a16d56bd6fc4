// Stand-in for UnityEngine.Object, HideFlags and Unity's exceptions (Unity engine): names, instance ids, "destroyed equals null",
// Instantiate (clones a GameObject tree and re-points references inside it), Destroy at the end of the frame, Find*.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        HideAndDontSave = 61,
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException()
        {
        }
    }

    public class Object
    {
        private static int _nextInstanceId;

        internal string _name;
        internal bool _destroyed;
        private int _instanceId;

        public HideFlags hideFlags { get; set; }

        public virtual string name
        {
            get => _name ?? "";
            set => _name = value;
        }

        public int GetInstanceID()
        {
            // Ids here are positive counters handed out on the first call, so their order follows
            // the calls to GetInstanceID (or GetHashCode); Unity gives every object its id when
            // the object is created.
            if (_instanceId == 0) _instanceId = ++_nextInstanceId;
            return _instanceId;
        }

        /// <summary>True once the object was really destroyed (not merely scheduled for destruction).</summary>
        internal virtual bool IsDestroyed => _destroyed;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode() => GetInstanceID();

        public override string ToString() => $"{name} ({GetType().FullName})";

        private static bool IsNull(Object o) => o is null || o.IsDestroyed;

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, true, position, rotation);
        }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the current frame (or t seconds of scaled time later).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj)) return;
            // allowDestroyingAssets is ignored here, so any object is destroyed at once; Unity
            // refuses to destroy an asset unless the flag is true.
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null) return;
            go.transform.root.gameObject.KeepOnLoad = true;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            foreach (Object o in Engine.FindObjects(type, includeInactive))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Engine.FindObjects(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            return new List<Object>(Engine.FindObjects(type, includeInactive)).ToArray();
        }
    }
}
