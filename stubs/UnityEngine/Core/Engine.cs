// Stand-in driver (no Unity API): StandIn.Engine runs the frame loop that the Unity engine runs, and offers the host and
// the tests what Unity has no API for (run frames, set a serialized field, make a prefab template, reset).
//
// Public (host, tests):
//   Step(frames)                 run whole frames (see RunFrame for the order of the phases).
//   Build(action)                create objects, add components and set fields inside action; Awake/OnEnable of
//                                everything created there run when it returns (as a scene file is loaded: all objects
//                                deserialized first, then awoken). Instantiate uses the same mechanism.
//   MakePrefab(go)               mark go (a root) as a prefab template: never awake, not in any scene, not found by
//                                Find*, never destroyed by scene loads; Instantiate(go) gives live, active copies.
//   SetField / GetField<T>       set/read a private or serialized field by name, walking base classes.
//   Reset()                      destroy every scene object (assets, the ScriptableObjects, live on as Unity's do), clear
//                                timers and coroutines, reset Time and Random.
//   PhysicsStep                  set by the Physics2D stand-in; called after each FixedUpdate pass.
//   FrameStarted                 raised at the start of each frame, before Start/FixedUpdate/Update (input devices).
//   FrameTime, RethrowExceptions.
// Internal hooks for the other stand-in parts (same assembly):
//   GameObject.SendMessageToAll(method, arg)  call a message on the active, enabled components of a GameObject.
//   Engine.LiveGameObjects()                  snapshot of live GameObjects in creation order (no prefab templates).
//   GameObject.KeepOnLoad / IsPrefab          DontDestroyOnLoad mark / prefab template mark.
//   Engine.DestroySceneObjects()              destroy now every root GameObject not kept on load (LoadScene).
//   Engine.MarkLevelLoaded()                  restart Time.timeSinceLevelLoad.
//   Engine.DestroyNow(obj)                    destroy immediately (OnDisable, OnDestroy).
//   Engine.FindMessage(type, name, arg)       the message method (one parameter taking arg, else none), cached.
//   Engine.CallMessage(component, method, args) call it as Unity does: exceptions logged, an IEnumerator run as coroutine.
//   YieldInstruction.KeepWaiting              override to make coroutines wait on an instruction (AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static partial class Engine
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
            public bool Cancelled;
        }

        private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<Component> _components = new List<Component>();
        private static readonly List<ScriptableObject> _scriptableObjects = new List<ScriptableObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<(Object obj, float time)> _delayedDestroy = new List<(Object, float)>();
        private static readonly List<Component> _deferredLife = new List<Component>();
        private static readonly HashSet<Component> _deferredSet = new HashSet<Component>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messageCache = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> _argMessageCache = new Dictionary<(Type, string, Type), MethodInfo>();
        private static int _suspend;
        private static bool _inEndOfFrame;
        private static int _fixedSteps;

        /// <summary>Unscaled length of a frame in seconds.</summary>
        public static float FrameTime { get; set; } = 1f / 60f;

        /// <summary>Set by the Physics2D stand-in: one physics step, run after each FixedUpdate pass.</summary>
        public static Action PhysicsStep;

        /// <summary>Raised at the start of each frame.</summary>
        public static event Action FrameStarted;

        /// <summary>When true, exceptions thrown by game messages are rethrown instead of only logged (as Unity does).</summary>
        public static bool RethrowExceptions { get; set; }

        internal static bool LifeSuspended => _suspend > 0;

        // ---------------------------------------------------------------- frame loop

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                RunFrame();
            }
        }

        private static void RunFrame()
        {
            // Every frame lasts exactly FrameTime, so deltaTime is FrameTime times timeScale
            // instead of being measured as in Unity; a timeScale of 0 leaves time and fixed steps
            // still, while frameCount and unscaledTime still advance.
            float dt = FrameTime * Time.timeScale;
            Time._deltaTime = dt;
            Time._unscaledDeltaTime = FrameTime;
            Time._time += dt;
            Time._unscaledTime += FrameTime;
            Time._frameCount++;

            FrameStarted?.Invoke();

            foreach (Component c in _components.ToArray())
            {
                EnsureStarted(c);
            }

            // Unlike Unity, there is no maximumDeltaTime cap, so a long frame runs every owed
            // fixed step, and the 1e-6 slack absorbs float error. For example, with FrameTime
            // 1/60, timeScale 1 and fixedDeltaTime 0.02, frame 1 (time 0.0167) runs no step, frame
            // 2 (0.0333) runs one to 0.02, and frame 3 (0.05) runs one to 0.04.
            while (Time._fixedTime + Time.fixedDeltaTime <= Time._time + 1e-6 && Time.fixedDeltaTime > 0f)
            {
                Time._fixedTime += Time.fixedDeltaTime;
                Time._inFixedStep = true;
                try
                {
                    RunMessage("FixedUpdate");
                    PhysicsStep?.Invoke();
                    _fixedSteps++;
                    foreach (Coroutine co in _coroutines.ToArray())
                    {
                        if (!co.Done && co.Kind == Coroutine.WaitKind.FixedUpdate && _fixedSteps > co.Frame) Advance(co);
                    }
                }
                finally
                {
                    Time._inFixedStep = false;
                }
            }

            RunMessage("Update");
            RunCoroutines();
            RunInvokes();
            // The animation step: the scripts beside each enabled Animator get OnAnimatorMove.
            foreach (Component c in _components.ToArray())
            {
                if (c is Animator a && a._aliveEnabled && !a.IsDestroyed) a.gameObject.SendMessageToAll("OnAnimatorMove", null);
            }
            RunMessage("LateUpdate");

            _inEndOfFrame = true;
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (!co.Done && co.Kind == Coroutine.WaitKind.EndOfFrame && Time._frameCount >= co.Frame) Advance(co);
            }
            _inEndOfFrame = false;

            RunDestroys();
            _components.RemoveAll(c => c.IsDestroyed);
            _gameObjects.RemoveAll(g => g._destroyed);
            _coroutines.RemoveAll(c => c.Done);
        }

        private static void EnsureStarted(Component c)
        {
            if (c._started || !c._aliveEnabled || c.IsDestroyed) return;
            c._started = true;
            SendLifeMessage(c, "Start");
        }

        private static void RunMessage(string message)
        {
            foreach (Component c in _components.ToArray())
            {
                if (!c._aliveEnabled || c.IsDestroyed) continue;
                MethodInfo m = FindLifeMessage(c.GetType(), message);
                if (m == null) continue;
                EnsureStarted(c);
                if (c._aliveEnabled && !c.IsDestroyed) CallMessage(c, m, null);
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.Done) continue;
                bool ready = co.Kind switch
                {
                    Coroutine.WaitKind.NextFrame => Time._frameCount > co.Frame,
                    Coroutine.WaitKind.Seconds => Time._frameCount > co.Frame && Time.time >= co.Until,
                    Coroutine.WaitKind.Coroutine => !((Coroutine)co.Waiting).KeepWaiting,
                    Coroutine.WaitKind.Instruction => !((YieldInstruction)co.Waiting).KeepWaiting,
                    _ => false,
                };
                if (ready) Advance(co);
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in _invokes.ToArray())
            {
                if (entry.Cancelled || entry.Owner.IsDestroyed)
                {
                    _invokes.Remove(entry);
                    continue;
                }
                if (Time.time < entry.Due) continue;
                if (entry.Repeat > 0f) entry.Due += entry.Repeat;
                else _invokes.Remove(entry);
                MethodInfo m = FindMessage(entry.Owner.GetType(), entry.Method, null, false);
                if (m == null)
                {
                    Debug.LogError($"Trying to Invoke method: {entry.Owner.GetType().Name}.{entry.Method} couldn't be called.");
                    continue;
                }
                CallMessage(entry.Owner, m, null);
            }
        }

        private static void RunDestroys()
        {
            for (int i = _delayedDestroy.Count - 1; i >= 0; i--)
            {
                if (Time.time >= _delayedDestroy[i].time)
                {
                    _pendingDestroy.Add(_delayedDestroy[i].obj);
                    _delayedDestroy.RemoveAt(i);
                }
            }
            while (_pendingDestroy.Count > 0)
            {
                Object[] batch = _pendingDestroy.ToArray();
                _pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        // ---------------------------------------------------------------- messages

        /// <summary>Finds the message method most derived first: one parameter taking arg when allowArg, else none.</summary>
        internal static MethodInfo FindMessage(Type type, string name, object arg, bool allowArg = true)
        {
            if (!allowArg) return FindLifeMessage(type, name);
            var key = (type, name, arg?.GetType());
            if (_argMessageCache.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(DeclaredInstance))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != 1) continue;
                    Type pt = ps[0].ParameterType;
                    if (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg))
                    {
                        found = m;
                        break;
                    }
                }
            }
            found ??= FindLifeMessage(type, name);
            _argMessageCache[key] = found;
            return found;
        }

        private static MethodInfo FindLifeMessage(Type type, string name)
        {
            var key = (type, name);
            if (_messageCache.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                found = t.GetMethod(name, DeclaredInstance, null, Type.EmptyTypes, null);
            }
            _messageCache[key] = found;
            return found;
        }

        internal static void SendLifeMessage(Component c, string message)
        {
            MethodInfo m = FindLifeMessage(c.GetType(), message);
            if (m != null) CallMessage(c, m, null);
        }

        /// <summary>Calls a message; exceptions are logged as Unity logs them; a returned IEnumerator runs as a coroutine.</summary>
        internal static void CallMessage(Component c, MethodInfo method, object[] args)
        {
            object result;
            try
            {
                result = method.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException ?? e;
                Debug.LogException(inner);
                if (RethrowExceptions) ExceptionDispatchInfo.Capture(inner).Throw();
                return;
            }
            if (result is IEnumerator routine && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
            {
                StartCoroutine(mb, routine, method.Name);
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                if (co.Owner.IsDestroyed)
                {
                    Finish(co);
                    return;
                }
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    if (RethrowExceptions) throw;
                    return;
                }
                if (co.Done) return;
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                co.Waiting = null;
                switch (current)
                {
                    case null:
                        co.Kind = Coroutine.WaitKind.NextFrame;
                        co.Frame = Time._frameCount;
                        return;
                    case WaitForSeconds w:
                        co.Kind = Coroutine.WaitKind.Seconds;
                        co.Frame = Time._frameCount;
                        co.Until = Time.time + w.Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.Kind = Coroutine.WaitKind.EndOfFrame;
                        co.Frame = _inEndOfFrame ? Time._frameCount + 1 : Time._frameCount;
                        return;
                    case WaitForFixedUpdate _:
                        co.Kind = Coroutine.WaitKind.FixedUpdate;
                        co.Frame = _fixedSteps;
                        return;
                    case Coroutine other:
                        if (!other.KeepWaiting) continue;
                        co.Kind = Coroutine.WaitKind.Coroutine;
                        co.Waiting = other;
                        return;
                    case YieldInstruction instruction:
                        co.Kind = Coroutine.WaitKind.Instruction;
                        co.Waiting = instruction;
                        return;
                    case IEnumerator nested:
                        co.Stack.Push(nested);
                        continue;
                    default:
                        co.Kind = Coroutine.WaitKind.NextFrame;
                        co.Frame = Time._frameCount;
                        return;
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            if (co.Done) return;
            co.Done = true;
            foreach (Coroutine waiter in _coroutines.ToArray())
            {
                if (!waiter.Done && waiter.Kind == Coroutine.WaitKind.Coroutine && waiter.Waiting == co) Advance(waiter);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.Owner == (object)owner && !co.Done && match(co)) Finish(co);
            }
        }

        // ---------------------------------------------------------------- invoke

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            _invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + Math.Max(0f, delay), Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in _invokes)
            {
                if (e.Owner == (object)owner && (method == null || e.Method == method)) e.Cancelled = true;
            }
        }

        // ---------------------------------------------------------------- objects

        internal static void RegisterGameObject(GameObject go) => _gameObjects.Add(go);

        internal static void RegisterComponent(Component c)
        {
            if (!(c is Transform)) _components.Add(c);
        }

        internal static void RegisterScriptableObject(ScriptableObject so) => _scriptableObjects.Add(so);

        /// <summary>Live GameObjects in creation order, without prefab templates.</summary>
        internal static List<GameObject> LiveGameObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in _gameObjects)
            {
                if (!go._destroyed && !InPrefab(go)) list.Add(go);
            }
            return list;
        }

        internal static bool InPrefab(GameObject go) => go.transform.root.gameObject.IsPrefab;

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                foreach (ScriptableObject so in _scriptableObjects.ToArray())
                {
                    if (!so._destroyed && type.IsInstanceOfType(so)) yield return so;
                }
            }
            foreach (GameObject go in LiveGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go._components.ToArray())
                {
                    if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        /// <summary>Marks a root GameObject as a prefab template (see the top of this file).</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.IsPrefab = true;
            go.RefreshTree();
            return go;
        }

        /// <summary>Runs build with Awake/OnEnable held back; they run for everything touched when it returns.</summary>
        public static void Build(Action build)
        {
            // Nesting is counted, so deferred Awake/OnEnable run only when the outermost Build
            // returns, and they still run if build throws.
            _suspend++;
            try
            {
                build();
            }
            finally
            {
                _suspend--;
                if (_suspend == 0) FlushDeferredLife();
            }
        }

        internal static void DeferLife(Component c)
        {
            if (_deferredSet.Add(c)) _deferredLife.Add(c);
        }

        private static void FlushDeferredLife()
        {
            while (_deferredLife.Count > 0)
            {
                Component[] batch = _deferredLife.ToArray();
                _deferredLife.Clear();
                _deferredSet.Clear();
                foreach (Component c in batch) c.RefreshLife();
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay > 0f) _delayedDestroy.Add((obj, Time.time + delay));
            else if (!_pendingDestroy.Contains(obj)) _pendingDestroy.Add(obj);
        }

        /// <summary>Destroys now: OnDisable then OnDestroy on the components (of the whole tree for a GameObject).</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.IsDestroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError($"Destroying the transform component is not permitted. Destroy the GameObject '{t.name}' instead.");
                    break;
                case Component c:
                    if (c._aliveEnabled)
                    {
                        c._aliveEnabled = false;
                        SendLifeMessage(c, "OnDisable");
                    }
                    if (c._awoken) SendLifeMessage(c, "OnDestroy");
                    ForgetComponent(c);
                    c._gameObject._components.Remove(c);
                    c._destroyed = true;
                    break;
                default:
                    // A ScriptableObject gets neither OnDisable nor OnDestroy here, unlike Unity,
                    // which sends both when one is destroyed.
                    obj._destroyed = true;
                    if (obj is ScriptableObject so) _scriptableObjects.Remove(so);
                    break;
            }
        }

        private static void DestroyGameObject(GameObject root)
        {
            var tree = new List<GameObject>();
            CollectTree(root, tree);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (!c._aliveEnabled) continue;
                    c._aliveEnabled = false;
                    SendLifeMessage(c, "OnDisable");
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (c._awoken && !c._destroyed) SendLifeMessage(c, "OnDestroy");
                    ForgetComponent(c);
                    c._destroyed = true;
                }
            }
            foreach (GameObject go in tree) go._destroyed = true;
            root.transform._parent?._children.Remove(root.transform);
            root.transform._parent = null;
        }

        private static void CollectTree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform._children) CollectTree(child._gameObject, into);
        }

        private static void ForgetComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, _ => true);
                CancelInvokes(mb, null);
            }
        }

        /// <summary>Destroys now every root GameObject that is not kept on load and is not a prefab template.</summary>
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in LiveGameObjects())
            {
                if (go.transform._parent == null && !go.KeepOnLoad && !go._destroyed) DestroyNow(go);
            }
            _pendingDestroy.RemoveAll(o => o.IsDestroyed);
            _delayedDestroy.RemoveAll(d => d.obj.IsDestroyed);
        }

        internal static void MarkLevelLoaded() => Time._levelLoadTime = Time._time;

        /// <summary>Destroys every object, clears timers and coroutines, and resets Time and Random.</summary>
        public static void Reset()
        {
            _suspend = 0;
            _deferredLife.Clear();
            _deferredSet.Clear();
            // Destroying a root also destroys its children, so only roots are visited; prefab
            // templates are roots and are destroyed here too, while ScriptableObjects are kept.
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (!go._destroyed && go.transform._parent == null) DestroyNow(go);
            }
            _gameObjects.Clear();
            _components.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _pendingDestroy.Clear();
            _delayedDestroy.Clear();
            _fixedSteps = 0;
            _inEndOfFrame = false;
            Time.Reset();
            UnityEngine.Random.Reset();
            Application.Reset();
        }

        // ---------------------------------------------------------------- fields

        /// <summary>Sets a field (private, serialized, or an auto-property's backing field) by name, as a scene file would.
        /// Numbers, enums, arrays and lists are converted to the field's type.</summary>
        public static void SetField(object target, string fieldName, object value)
        {
            FieldInfo field = FindField(target.GetType(), fieldName)
                ?? throw new ArgumentException($"{target.GetType().Name} has no field '{fieldName}'");
            field.SetValue(target, ConvertTo(value, field.FieldType));
        }

        public static T GetField<T>(object target, string fieldName)
        {
            FieldInfo field = FindField(target.GetType(), fieldName)
                ?? throw new ArgumentException($"{target.GetType().Name} has no field '{fieldName}'");
            return (T)field.GetValue(target);
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, DeclaredInstance) ?? t.GetField($"<{name}>k__BackingField", DeclaredInstance);
                if (f != null) return f;
            }
            return null;
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.ToObject(type, value);
            if (type.IsPrimitive && value is IConvertible) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (value is IEnumerable items && !(value is string))
            {
                Type element = type.IsArray ? type.GetElementType()
                    : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                if (element != null)
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (object item in items) list.Add(ConvertTo(item, element));
                    if (!type.IsArray) return list;
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    return array;
                }
            }
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == type)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)) return m.Invoke(null, new[] { value });
                }
            }
            return value;
        }
    }
}
