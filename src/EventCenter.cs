using System;
using System.Collections.Generic;

/// <summary>
/// The game's message hub: listeners subscribe to a concrete <see cref="GameEvent"/> type and are called, in the order
/// they were added, each time an event of that type is invoked. A listener whose object has been destroyed is dropped
/// instead of called, so components that never remove their listeners stop hearing once their scene is gone.
/// </summary>
public static class EventCenter
{
    private static readonly Dictionary<Type, List<Delegate>> _listeners = new Dictionary<Type, List<Delegate>>();
    private static readonly HashSet<Delegate> _once = new HashSet<Delegate>();

    public static void AddListener<T>(Action<T> listener) where T : GameEvent
    {
        if (!_listeners.TryGetValue(typeof(T), out var list))
        {
            list = new List<Delegate>();
            _listeners[typeof(T)] = list;
        }
        list.Add(listener);
    }

    /// <summary>
    /// Adds a listener that is removed after the first event it receives.
    /// </summary>
    public static void AddListenerOnce<T>(Action<T> listener) where T : GameEvent
    {
        AddListener(listener);
        _once.Add(listener);
    }

    public static void RemoveListener<T>(Action<T> listener) where T : GameEvent
    {
        if (_listeners.TryGetValue(typeof(T), out var list))
        {
            list.Remove(listener);
        }
        _once.Remove(listener);
    }

    public static void Invoke<T>() where T : GameEvent, new()
    {
        Invoke(new T());
    }

    public static void Invoke<T>(T e) where T : GameEvent
    {
        if (!_listeners.TryGetValue(typeof(T), out var list) || list.Count == 0)
        {
            return;
        }
        foreach (Delegate listener in list.ToArray())
        {
            if (listener.Target is UnityEngine.Object owner && owner == null)
            {
                list.Remove(listener);
                _once.Remove(listener);
                continue;
            }
            if (_once.Remove(listener))
            {
                list.Remove(listener);
            }
            ((Action<T>)listener)(e);
        }
    }
}
