// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity engine): a part of a GameObject; the life state
// (Awake done, alive and enabled, Start done) that StandIn.Engine drives.
using System;
using StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;
        internal bool _aliveEnabled;
        internal bool _started;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;

        public override string name
        {
            get => _gameObject != null ? _gameObject.name : base.name;
            set
            {
                if (_gameObject != null) _gameObject.name = value;
                else base.name = value;
            }
        }

        internal override bool IsDestroyed => _destroyed || (_gameObject != null && _gameObject._destroyed);

        /// <summary>Whether the component itself is switched on (Behaviour.enabled; always true for other components).</summary>
        internal virtual bool SelfEnabled => true;

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => _gameObject.GetComponentInParent<T>(includeInactive);

        /// <summary>Brings the component's life state in line with its GameObject: Awake the first time it is active,
        /// OnEnable/OnDisable when "active and enabled" changes.</summary>
        internal void RefreshLife()
        {
            if (IsDestroyed) return;
            if (Engine.LifeSuspended)
            {
                Engine.DeferLife(this);
                return;
            }
            if (!_awoken && _gameObject.activeInHierarchy)
            {
                _awoken = true;
                Engine.SendLifeMessage(this, "Awake");
                if (IsDestroyed) return;
            }
            bool alive = _awoken && _gameObject.activeInHierarchy && SelfEnabled;
            if (alive && !_aliveEnabled)
            {
                _aliveEnabled = true;
                Engine.SendLifeMessage(this, "OnEnable");
            }
            else if (!alive && _aliveEnabled)
            {
                _aliveEnabled = false;
                Engine.SendLifeMessage(this, "OnDisable");
                if (!_gameObject.activeInHierarchy && this is MonoBehaviour mb) mb.StopAllCoroutines();
            }
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                RefreshLife();
            }
        }

        internal void SetEnabledRaw(bool value) => _enabled = value;

        internal override bool SelfEnabled => _enabled;

        public bool isActiveAndEnabled => _aliveEnabled && !IsDestroyed;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedDefaults.Fill(so);
            so._name = "";
            Engine.RegisterScriptableObject(so);
            return so;
        }
    }
}
