// Stand-in for UnityEngine.Events.UnityEvent and UnityEvent<T...> (Unity engine): events that hold their
// listeners and call them in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>Keeps the listeners of an event; Invoke calls a snapshot, so listeners may add or remove.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null)
            {
                _listeners.Add(listener);
            }
        }

        protected void RemoveDelegate(Delegate listener)
        {
            int index = _listeners.FindLastIndex(d => Equals(d, listener));
            if (index >= 0)
            {
                _listeners.RemoveAt(index);
            }
        }

        protected Delegate[] Snapshot()
        {
            return _listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);

        public void RemoveListener(UnityAction call) => RemoveDelegate(call);

        public void Invoke()
        {
            foreach (var d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);

        public void Invoke(T0 arg0)
        {
            foreach (var d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
