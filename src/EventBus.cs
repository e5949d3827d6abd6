/*
 * Keeps one combined delegate per event name in a static dictionary. Subscribing merges handlers
 * with Delegate.Combine, and unsubscribing removes one and drops the entry once it is empty.
 * SendEvent finds the name and invokes the whole chain. The EventType overloads only turn the
 * member into its name, so enum and string callers share entries.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Typed events keyed by name (an EventType member or its name as a string).
/// </summary>
public static class EventBus
{
    /// <summary>
    /// Every handler under one name must share one delegate signature.
    /// </summary>
    private static readonly Dictionary<string, Delegate> _handlers = new Dictionary<string, Delegate>();

    public static void SubscribeEvent<T>(EventType type, Action<T> handler)
    {
        Subscribe(type.ToString(), handler);
    }

    public static void SubscribeEvent<T1, T2>(EventType type, Action<T1, T2> handler)
    {
        Subscribe(type.ToString(), handler);
    }

    public static void UnsubscribeEvent<T>(EventType type, Action<T> handler)
    {
        Unsubscribe(type.ToString(), handler);
    }

    public static void UnsubscribeEvent<T1, T2>(EventType type, Action<T1, T2> handler)
    {
        Unsubscribe(type.ToString(), handler);
    }

    public static void SendEvent<T>(EventType type, T arg)
    {
        SendEvent(type.ToString(), arg);
    }

    public static void SendEvent<T>(string name, T arg)
    {
        Delegate handler;
        // An unknown name sends nothing. Casting to a signature other than the stored one throws
        // InvalidCastException.
        if (_handlers.TryGetValue(name, out handler))
        {
            ((Action<T>)handler)(arg);
        }
    }

    public static void SendEvent<T1, T2>(string name, T1 arg1, T2 arg2)
    {
        Delegate handler;
        if (_handlers.TryGetValue(name, out handler))
        {
            ((Action<T1, T2>)handler)(arg1, arg2);
        }
    }

    private static void Subscribe(string name, Delegate handler)
    {
        Delegate handlers;
        _handlers.TryGetValue(name, out handlers);
        // Combining with null yields the handler alone. Combining a delegate of another type
        // throws ArgumentException.
        _handlers[name] = Delegate.Combine(handlers, handler);
    }

    private static void Unsubscribe(string name, Delegate handler)
    {
        Delegate handlers;
        if (_handlers.TryGetValue(name, out handlers))
        {
            handlers = Delegate.Remove(handlers, handler);
            // Remove returns null once the last handler is gone.
            if (handlers == null)
            {
                _handlers.Remove(name);
            }
            else
            {
                _handlers[name] = handlers;
            }
        }
    }
}
