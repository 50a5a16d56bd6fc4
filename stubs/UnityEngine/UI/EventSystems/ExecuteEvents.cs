// Stand-in for UnityEngine.EventSystems.ExecuteEvents (Unity UI): sends an event to the components of one
// object that handle it (components that are behaviours only while active and enabled).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);

        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        public static EventFunction<IMoveHandler> moveHandler { get; } = (h, d) => h.OnMove((AxisEventData)d);

        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);

        public static EventFunction<ICancelHandler> cancelHandler { get; } = (h, d) => h.OnCancel(d);

        /// <summary>Calls the functor on every handler of type T on the target; true when there was one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            var handlers = GetHandlers<T>(target);
            foreach (var handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (System.Exception e)
                {
                    // Logged as Unity logs a handler's exception; the host may ask for it to be thrown.
                    Debug.LogException(e);
                    if (StandIn.Engine.RethrowExceptions)
                    {
                        throw;
                    }
                }
            }

            return handlers.Count > 0;
        }

        private static List<T> GetHandlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var result = new List<T>();
            if (target == null || !target.activeInHierarchy)
            {
                return result;
            }

            foreach (var component in target.GetComponents<Component>())
            {
                if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                {
                    result.Add(handler);
                }
            }

            return result;
        }
    }
}
