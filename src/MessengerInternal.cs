using System;
using System.Collections.Generic;

/// <summary>
/// The event table shared by every Messenger arity. An event has a key only while it has
/// listeners, so ContainsKey tells whether anyone listens.
/// </summary>
public static class MessengerInternal
{
    public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Delegate listener)
    {
        Delegate d;
        eventTable.TryGetValue(eventType, out d);
        if (d != null && d.GetType() != listener.GetType())
        {
            throw new InvalidOperationException(string.Format("Listener for \"{0}\" has signature {1}, the event has {2}", eventType, listener.GetType().Name, d.GetType().Name));
        }
        eventTable[eventType] = Delegate.Combine(d, listener);
    }

    /// <summary>
    /// Removing a listener that was never added does nothing.
    /// </summary>
    public static void RemoveListener(string eventType, Delegate listener)
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d))
        {
            return;
        }
        d = Delegate.Remove(d, listener);
        if (d == null)
        {
            eventTable.Remove(eventType);
        }
        else
        {
            eventTable[eventType] = d;
        }
    }

    /// <summary>
    /// The listeners of the event as T, or null when nobody listens.
    /// </summary>
    public static T GetListeners<T>(string eventType) where T : Delegate
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d))
        {
            return null;
        }
        T callback = d as T;
        if (callback == null)
        {
            throw new InvalidOperationException(string.Format("Broadcast of \"{0}\" as {1}, the listeners are {2}", eventType, typeof(T).Name, d.GetType().Name));
        }
        return callback;
    }
}
