// Stand-in for UltEvents.UltEventBase (UltEvents library): what every UltEvent shares — its persistent calls
// (the calls a scene sets, kept as target and method so a copied object calls its own copy) and Clear.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UltEvents
{
    [Serializable]
    public abstract class UltEventBase
    {
        [SerializeField] private List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        /// <summary>How many arguments Invoke passes.</summary>
        public abstract int ParameterCount { get; }

        /// <summary>
        /// Adds a call as a scene sets one: a method of a UnityEngine.Object, or a static method, that takes
        /// no arguments or exactly the event's arguments.
        /// </summary>
        public PersistentCall AddPersistentCall(Delegate method)
        {
            var call = new PersistentCall(method);
            int count = method.Method.GetParameters().Length;
            if (count != 0 && count != ParameterCount)
            {
                throw new ArgumentException($"{method.Method.Name} takes {count} arguments; the event passes {ParameterCount}.");
            }
            _persistentCalls ??= new List<PersistentCall>();
            _persistentCalls.Add(call);
            return call;
        }

        /// <summary>Removes the persistent and the dynamic calls.</summary>
        public virtual void Clear()
        {
            _persistentCalls?.Clear();
        }

        /// <summary>Calls the persistent calls in the order they were added (a snapshot, so calls may change the list).</summary>
        protected void InvokePersistentCalls(object[] args)
        {
            if (_persistentCalls == null || _persistentCalls.Count == 0)
            {
                return;
            }
            foreach (PersistentCall call in _persistentCalls.ToArray())
            {
                call.Invoke(args);
            }
        }
    }
}
