/*
 * The game's event bus. Listeners are kept by event name; several may hear one name, and a name
 * with no listener is no error. Dispatch works on a copy of the listeners, so a listener may remove
 * itself, or be removed, while an event is being dispatched.
 */
using System;
using System.Collections.Generic;

public static class Messenger
{
    static Dictionary<string, Delegate> listeners = new Dictionary<string, Delegate>();

    public static void AddListener(string name, Action listener)
    {
        Add(name, listener);
    }

    public static void AddListener<T>(string name, Action<T> listener)
    {
        Add(name, listener);
    }

    public static void RemoveListener(string name, Action listener)
    {
        Remove(name, listener);
    }

    public static void RemoveListener<T>(string name, Action<T> listener)
    {
        Remove(name, listener);
    }

    public static void DispatchEvent(string name)
    {
        Delegate d;
        if (listeners.TryGetValue(name, out d))
        {
            foreach (Delegate listener in d.GetInvocationList())
            {
                Action action = listener as Action;
                if (action != null)
                    action();
            }
        }
    }

    public static void DispatchEvent<T>(string name, T value)
    {
        Delegate d;
        if (listeners.TryGetValue(name, out d))
        {
            foreach (Delegate listener in d.GetInvocationList())
            {
                Action<T> action = listener as Action<T>;
                if (action != null)
                    action(value);
            }
        }
    }

    static void Add(string name, Delegate listener)
    {
        Delegate d;
        listeners.TryGetValue(name, out d);
        listeners[name] = Delegate.Combine(d, listener);
    }

    static void Remove(string name, Delegate listener)
    {
        Delegate d;
        if (listeners.TryGetValue(name, out d))
        {
            d = Delegate.Remove(d, listener);
            if (d == null)
                listeners.Remove(name);
            else
                listeners[name] = d;
        }
    }
}
