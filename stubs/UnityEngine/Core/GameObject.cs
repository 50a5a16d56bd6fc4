// Stand-in for UnityEngine.GameObject (Unity engine): components, active state, tag, layer, and the messages it passes
// to its components.
using System;
using System.Collections.Generic;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        private bool _activeSelf = true;
        private string _tag = "Untagged";
        private int _layer;

        /// <summary>A prefab template: never alive, not part of any scene, only copied by Instantiate.</summary>
        internal bool IsPrefab { get; set; }

        /// <summary>Kept across scene loads (DontDestroyOnLoad); the SceneManagement stand-in destroys the others.</summary>
        internal bool KeepOnLoad { get; set; }

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
            : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            _name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.RegisterGameObject(this);
            foreach (Type type in components)
            {
                if (type == typeof(Transform) || type == typeof(RectTransform)) continue;
                AddComponent(type);
            }
        }

        /// <summary>Creates a GameObject without a transform (used by Instantiate, which adds its own).</summary>
        internal GameObject(string name, Transform transform)
        {
            _name = name;
            _transform = transform;
            transform._gameObject = this;
            _components.Add(transform);
            Engine.RegisterGameObject(this);
        }

        public Transform transform => _transform;

        /// <summary>The scene the object lives in; none for a prefab template.</summary>
        public UnityEngine.SceneManagement.Scene scene => UnityEngine.SceneManagement.SceneManager.SceneOf(this);
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || IsPrefab || !_activeSelf) return false;
                Transform parent = _transform._parent;
                return parent == null || parent._gameObject.activeInHierarchy;
            }
        }

        public string tag
        {
            get => _tag;
            // Any string is stored here, and null becomes Untagged; Unity instead throws when the
            // tag is not defined in the tag manager.
            set => _tag = value ?? "Untagged";
        }

        public int layer
        {
            get => _layer;
            // Any int is stored here, while Unity logs an error for a layer outside 0 to 31.
            set => _layer = value;
        }

        public bool isStatic { get; set; }

        public bool CompareTag(string tag) => _tag == tag;

        internal void SetActiveRaw(bool value) => _activeSelf = value;

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            _activeSelf = value;
            RefreshTree();
        }

        /// <summary>Runs RefreshLife on every component of this object and its children (parents first).</summary>
        internal void RefreshTree()
        {
            foreach (Component c in _components.ToArray())
            {
                c.RefreshLife();
            }
            foreach (Transform child in _transform._children.ToArray())
            {
                child._gameObject.RefreshTree();
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && t != componentType && GetComponent(t) == null) AddComponent(t);
                }
            }
            if (componentType == typeof(RectTransform))
            {
                return _transform as RectTransform ?? ReplaceTransformWithRect();
            }
            if (componentType == typeof(Transform)) return _transform;
            var component = (Component)Activator.CreateInstance(componentType, true);
            SerializedDefaults.Fill(component);
            AttachComponent(component);
            component.RefreshLife();
            return component;
        }

        internal void AttachComponent(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
            Engine.RegisterComponent(component);
        }

        private RectTransform ReplaceTransformWithRect()
        {
            Transform old = _transform;
            var rect = new RectTransform();
            rect._gameObject = this;
            rect.CopyLocalFrom(old);
            rect._parent = old._parent;
            if (old._parent != null)
            {
                int index = old._parent._children.IndexOf(old);
                old._parent._children[index] = rect;
            }
            rect._children.AddRange(old._children);
            foreach (Transform child in rect._children) child._parent = rect;
            old._children.Clear();
            old._destroyed = true;
            _components[_components.IndexOf(old)] = rect;
            _transform = rect;
            return rect;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t && !c._destroyed) return t;
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in _components)
            {
                if (c is T t && !c._destroyed) results.Add(t);
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (includeInactive || activeInHierarchy)
            {
                T own = GetComponent<T>();
                if (own != null) return own;
            }
            foreach (Transform child in _transform._children)
            {
                T found = child._gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(includeInactive, results);
        }

        private void CollectInChildren<T>(bool includeInactive, List<T> results)
        {
            if (includeInactive || activeInHierarchy)
            {
                foreach (Component c in _components)
                {
                    if (c is T t && !c._destroyed) results.Add(t);
                }
            }
            foreach (Transform child in _transform._children)
            {
                child._gameObject.CollectInChildren(includeInactive, results);
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t._gameObject.activeInHierarchy) continue;
                T found = t._gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                // Only an object's own name is compared, so a path such as Parent/Child finds
                // nothing here, unlike Unity's Find, which also accepts slash-separated paths
                // through the hierarchy.
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                // A tag that is not defined just gives null in this stub, unlike Unity, which
                // throws for a tag missing from the tag manager.
                if (go._tag == tag && go.activeInHierarchy) return go;
            }
            return null;
        }

        // ---- messages ----

        /// <summary>Calls methodName (with arg when the method takes one parameter, else without) on every active and
        /// enabled component of this GameObject. Used by the Physics2D stand-in for OnTriggerEnter2D and the like.</summary>
        internal void SendMessageToAll(string methodName, object arg)
        {
            if (!activeInHierarchy) return;
            foreach (Component c in _components.ToArray())
            {
                if (!c._aliveEnabled || c.IsDestroyed) continue;
                MethodInfo method = Engine.FindMessage(c.GetType(), methodName, arg);
                if (method == null) continue;
                object[] args = method.GetParameters().Length == 1 ? new[] { arg } : null;
                Engine.CallMessage(c, method, args);
            }
        }
    }
}
