/*
 * Typed front ends over MessengerInternal's shared event table, one static class for each argument
 * count from zero to three. AddListener and RemoveListener pass the handler straight through.
 * Broadcast fetches the event's combined delegate as its own Action type and invokes it, so
 * listeners run in the order they were added. An event name is bound to one signature: adding or
 * broadcasting it with another Action type makes MessengerInternal throw.
 */
using System;

/// <summary>
/// Broadcasts events by name. A broadcast nobody listens to does nothing.
/// </summary>
public static class Messenger
{
    public static void AddListener(string eventType, Action handler)
    {
        MessengerInternal.AddListener(eventType, handler);
    }

    public static void RemoveListener(string eventType, Action handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    public static void Broadcast(string eventType)
    {
        Action callback = MessengerInternal.GetListeners<Action>(eventType);
        if (callback != null)
        {
            // A listener that throws stops the rest of the invocation list, and the exception
            // reaches the broadcaster.
            callback();
        }
    }
}

/// <summary>
/// Every arity shares one table keyed only by name, so an event name cannot be reused across
/// arities. For example, broadcasting "panel-opened" through Messenger&lt;string&gt; while its
/// listeners are Action&lt;string, GameObject&gt; would throw.
/// </summary>
public static class Messenger<T>
{
    public static void AddListener(string eventType, Action<T> handler)
    {
        MessengerInternal.AddListener(eventType, handler);
    }

    public static void RemoveListener(string eventType, Action<T> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    public static void Broadcast(string eventType, T arg1)
    {
        Action<T> callback = MessengerInternal.GetListeners<Action<T>>(eventType);
        if (callback != null)
        {
            callback(arg1);
        }
    }
}

public static class Messenger<T, U>
{
    public static void AddListener(string eventType, Action<T, U> handler)
    {
        MessengerInternal.AddListener(eventType, handler);
    }

    public static void RemoveListener(string eventType, Action<T, U> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    public static void Broadcast(string eventType, T arg1, U arg2)
    {
        Action<T, U> callback = MessengerInternal.GetListeners<Action<T, U>>(eventType);
        if (callback != null)
        {
            callback(arg1, arg2);
        }
    }
}

public static class Messenger<T, U, V>
{
    public static void AddListener(string eventType, Action<T, U, V> handler)
    {
        MessengerInternal.AddListener(eventType, handler);
    }

    public static void RemoveListener(string eventType, Action<T, U, V> handler)
    {
        MessengerInternal.RemoveListener(eventType, handler);
    }

    public static void Broadcast(string eventType, T arg1, U arg2, V arg3)
    {
        Action<T, U, V> callback = MessengerInternal.GetListeners<Action<T, U, V>>(eventType);
        if (callback != null)
        {
            callback(arg1, arg2, arg3);
        }
    }
}
