/*
 * Keeps one combined delegate per message name. AddListener chains handlers onto it,
 * RemoveListener unchains them and drops the name once none remain, and Broadcast invokes the
 * chain in the order the handlers were added.
 */
using System;
using System.Collections.Generic;

public delegate void Callback();
public delegate void Callback<T>(T arg1);

/// <summary>
/// 消息中心: listeners by message name. A broadcast that nobody listens to does nothing.
/// </summary>
public static class Messenger
{
    private static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Callback handler)
    {
        Add(eventType, handler);
    }

    public static void AddListener<T>(string eventType, Callback<T> handler)
    {
        Add(eventType, handler);
    }

    public static void RemoveListener(string eventType, Callback handler)
    {
        Remove(eventType, handler);
    }

    public static void RemoveListener<T>(string eventType, Callback<T> handler)
    {
        Remove(eventType, handler);
    }

    public static void Broadcast(string eventType)
    {
        Delegate d;
        // The cast expects the name's listeners to be plain Callback; a name registered with
        // Callback<T> makes it throw InvalidCastException.
        if (eventTable.TryGetValue(eventType, out d))
        {
            ((Callback)d)();
        }
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            ((Callback<T>)d)(arg1);
        }
    }

    private static void Add(string eventType, Delegate handler)
    {
        Delegate d;
        eventTable.TryGetValue(eventType, out d);
        // Combining with a null d yields handler itself; adding the same handler twice makes it
        // run twice per broadcast.
        eventTable[eventType] = Delegate.Combine(d, handler);
    }

    private static void Remove(string eventType, Delegate handler)
    {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            // Delegate.Remove takes out the last occurrence of handler; removing one that is not
            // present leaves d unchanged.
            d = Delegate.Remove(d, handler);
            if (d == null)
            {
                eventTable.Remove(eventType);
            }
            else
            {
                eventTable[eventType] = d;
            }
        }
    }
}
