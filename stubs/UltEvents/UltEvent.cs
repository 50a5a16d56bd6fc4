// Stand-in for UltEvents.UltEvent and UltEvent<T0> (UltEvents library): an event that calls its persistent
// calls, then its dynamic calls (delegates added with DynamicCalls or +=), in the order they were added.
using System;

namespace UltEvents
{
    [Serializable]
    public class UltEvent : UltEventBase
    {
        [NonSerialized] private Action _dynamicCalls;

        public override int ParameterCount => 0;

        public event Action DynamicCalls
        {
            add => _dynamicCalls += value;
            remove => _dynamicCalls -= value;
        }

        public static UltEvent operator +(UltEvent e, Action method)
        {
            e ??= new UltEvent();
            e.DynamicCalls += method;
            return e;
        }

        public static UltEvent operator -(UltEvent e, Action method)
        {
            if (e != null)
            {
                e.DynamicCalls -= method;
            }
            return e;
        }

        public virtual void Invoke()
        {
            InvokePersistentCalls(Array.Empty<object>());
            _dynamicCalls?.Invoke();
        }

        public override void Clear()
        {
            base.Clear();
            _dynamicCalls = null;
        }
    }

    [Serializable]
    public class UltEvent<T0> : UltEventBase
    {
        [NonSerialized] private Action<T0> _dynamicCalls;

        public override int ParameterCount => 1;

        public event Action<T0> DynamicCalls
        {
            add => _dynamicCalls += value;
            remove => _dynamicCalls -= value;
        }

        public virtual void Invoke(T0 parameter0)
        {
            InvokePersistentCalls(new object[] { parameter0 });
            _dynamicCalls?.Invoke(parameter0);
        }

        public override void Clear()
        {
            base.Clear();
            _dynamicCalls = null;
        }
    }
}
