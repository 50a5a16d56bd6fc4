// Stand-in for NodeCanvas.Framework.Task (NodeCanvas library): the base of action and condition tasks. A
// task belongs to a graph (its ownerSystem), finds its agent on the graph's object (or an override
// object), binds its BBParameter fields to the graph's blackboard and runs OnInit once before first use.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class Task
    {
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, FieldInfo[]> ParameterFields = new Dictionary<Type, FieldInfo[]>();

        private Component _agent;
        private Component _boundOwnerAgent;
        private IBlackboard _boundBlackboard;
        private bool _initialized;
        private bool _initFailed;

        /// <summary>
        /// Every BBParameter field left null by the task is created, so tasks can read unset
        /// parameters.
        /// </summary>
        protected Task()
        {
            foreach (FieldInfo field in GetParameterFields(GetType()))
            {
                if (field.GetValue(this) == null)
                {
                    field.SetValue(this, Activator.CreateInstance(field.FieldType));
                }
            }
        }

        /// <summary>
        /// The graph the task belongs to.
        /// </summary>
        public ITaskSystem ownerSystem { get; private set; }

        public Component agent => _agent;

        /// <summary>
        /// The component type the task needs as agent; null when any object will do.
        /// </summary>
        public virtual Type agentType => null;

        public IBlackboard blackboard => _boundBlackboard;

        /// <summary>
        /// When set, the agent is looked for on overrideAgent's object instead of the graph's.
        /// </summary>
        public bool agentIsOverride { get; set; }

        public BBParameter<GameObject> overrideAgent = new BBParameter<GameObject>();

        public string name
        {
            get
            {
                var attribute = (ParadoxNotion.Design.NameAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ParadoxNotion.Design.NameAttribute));
                return attribute != null ? attribute.name : GetType().Name;
            }
        }

        /// <summary>
        /// The task's one-line summary.
        /// </summary>
        protected virtual string info => name;

        public string summaryInfo => info;

        protected string agentInfo => agentIsOverride ? overrideAgent.ToString() : "Self";

        /// <summary>
        /// Called when the task is added to a graph.
        /// </summary>
        public virtual void OnCreate(ITaskSystem ownerSystem)
        {
        }

        /// <summary>
        /// Called once, before the task first runs; a returned text is an error and the task fails.
        /// </summary>
        protected virtual string OnInit()
        {
            return null;
        }

        public virtual void OnDrawGizmosSelected()
        {
        }

        /// <summary>
        /// Sends an event to the graph that owns the task.
        /// </summary>
        protected void SendEvent(string eventName)
        {
            ownerSystem?.SendEvent(eventName, null);
        }

        protected static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : UnityEngine.Object
        {
            return UnityEngine.Object.Instantiate(original, position, rotation);
        }

        protected static void Destroy(UnityEngine.Object obj)
        {
            UnityEngine.Object.Destroy(obj);
        }

        /// <summary>
        /// Makes the task part of a graph; called by the graph when the task is added to it.
        /// </summary>
        public void SetOwnerSystem(ITaskSystem system)
        {
            SetOwnerSystem(system, true);
        }

        /// <summary>
        /// A copy of a task made for another graph instance joins it without OnCreate.
        /// </summary>
        internal void SetOwnerSystem(ITaskSystem system, bool create)
        {
            ownerSystem = system;
            if (create)
            {
                OnCreate(system);
            }
        }

        /// <summary>
        /// Binds the task to the owner's agent and blackboard and runs OnInit the first time. False
        /// when the task cannot run (no agent of its type, or OnInit reported an error).
        /// </summary>
        internal bool Set(Component ownerAgent, IBlackboard bb)
        {
            if (!ReferenceEquals(bb, _boundBlackboard))
            {
                _boundBlackboard = bb;
                foreach (FieldInfo field in GetParameterFields(GetType()))
                {
                    if (field.GetValue(this) is BBParameter parameter)
                    {
                        parameter.bb = bb;
                    }
                }
                overrideAgent.bb = bb;
            }

            if (agentIsOverride || !ReferenceEquals(ownerAgent, _boundOwnerAgent) || (_agent is object && !_agent))
            {
                _boundOwnerAgent = ownerAgent;
                _agent = ResolveAgent(ownerAgent);
            }

            if (agentType != null && !_agent)
            {
                return Fail("no agent of type " + agentType.Name);
            }

            if (!_initialized)
            {
                _initialized = true;
                string error = OnInit();
                if (error != null)
                {
                    _initFailed = true;
                    return Fail(error);
                }
            }
            return !_initFailed;
        }

        private Component ResolveAgent(Component ownerAgent)
        {
            if (!agentIsOverride)
            {
                return ownerAgent ? FindAgentOn(ownerAgent.gameObject, ownerAgent) : null;
            }
            GameObject host = overrideAgent.value;
            return host ? FindAgentOn(host, host.transform) : null;
        }

        /// <summary>
        /// The agent on the given object: the typed tasks look for their component there.
        /// </summary>
        internal virtual Component FindAgentOn(GameObject host, Component fallback)
        {
            return fallback;
        }

        private bool Fail(string error)
        {
            Debug.LogError("Task " + name + ": " + error);
            return false;
        }

        /// <summary>
        /// A fresh copy for another graph instance: own parameters, not bound, not initialized, with
        /// references into the original object's hierarchy pointed at the copy's.
        /// </summary>
        internal Task Clone(GameObject original, GameObject copy)
        {
            var clone = (Task)MemberwiseClone();
            clone.ownerSystem = null;
            clone._agent = null;
            clone._boundOwnerAgent = null;
            clone._boundBlackboard = null;
            clone._initialized = false;
            clone._initFailed = false;
            clone.overrideAgent = (BBParameter<GameObject>)overrideAgent.Copy();
            clone.overrideAgent.bb = null;
            clone.overrideAgent.RemapLocalValue(original, copy);
            for (Type type = GetType(); type != typeof(Task); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(FieldFlags | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(this);
                    if (value is BBParameter parameter)
                    {
                        BBParameter copied = parameter.Copy();
                        copied.bb = null;
                        copied.RemapLocalValue(original, copy);
                        field.SetValue(clone, copied);
                    }
                    else if (value is UnityEngine.Object && !field.IsInitOnly)
                    {
                        field.SetValue(clone, HierarchyRemap.Remap(value, original, copy));
                    }
                }
            }
            clone.ResetRuntimeState();
            clone.CloneParts(original, copy);
            return clone;
        }

        internal virtual void ResetRuntimeState()
        {
        }

        /// <summary>
        /// A task made of other tasks gives its copy its own copies of them.
        /// </summary>
        internal virtual void CloneParts(GameObject original, GameObject copy)
        {
        }

        private static FieldInfo[] GetParameterFields(Type type)
        {
            lock (ParameterFields)
            {
                if (!ParameterFields.TryGetValue(type, out FieldInfo[] fields))
                {
                    var list = new List<FieldInfo>();
                    for (Type t = type; t != null && t != typeof(Task); t = t.BaseType)
                    {
                        foreach (FieldInfo field in t.GetFields(FieldFlags | BindingFlags.DeclaredOnly))
                        {
                            if (typeof(BBParameter).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
                            {
                                list.Add(field);
                            }
                        }
                    }
                    fields = list.ToArray();
                    ParameterFields[type] = fields;
                }
                return fields;
            }
        }
    }
}
