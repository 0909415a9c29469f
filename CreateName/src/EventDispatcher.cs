/*
 * Maps event names to lists of listeners and calls each listener registered under a name when that
 * name is dispatched. All of them receive the same new EventBase holding the value. One shared
 * instance is created on first use through Instance.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 事件的值
/// </summary>
public class EventBase
{
    public object eventValue;
}

/// <summary>
/// 事件分发: 按事件名注册监听者, 分发时把值交给每个监听者
/// </summary>
public class EventDispatcher
{
    private static EventDispatcher instance;
    private Dictionary<string, List<Action<EventBase>>> listeners = new Dictionary<string, List<Action<EventBase>>>();

    public static EventDispatcher Instance()
    {
        if (instance == null)
        {
            instance = new EventDispatcher();
        }
        return instance;
    }

    public void RegistEventListener(string name, Action<EventBase> listener)
    {
        if (!listeners.ContainsKey(name))
        {
            listeners.Add(name, new List<Action<EventBase>>());
        }
        // Adding the same listener twice keeps both entries, so it then runs twice per dispatch.
        listeners[name].Add(listener);
    }

    public void UnregistEventListener(string name, Action<EventBase> listener)
    {
        if (listeners.ContainsKey(name))
        {
            listeners[name].Remove(listener);
        }
    }

    public void DispatchEvent(string name, object value)
    {
        if (!listeners.ContainsKey(name))
        {
            return;
        }
        EventBase eb = new EventBase();
        eb.eventValue = value;
        // Iterating over a copy lets a listener register or unregister during the dispatch without
        // breaking the loop.
        foreach (Action<EventBase> listener in listeners[name].ToArray())
        {
            listener(eb);
        }
    }
}
