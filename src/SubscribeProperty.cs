/*
 * Keeps named callback lists for property changes, which receive the old and new value, and for
 * events, which receive one payload. Lists are stored as object and cast back to the callback type
 * on each access. Unsubscribing only queues the callback: the next trigger of that name runs every
 * subscribed callback, queued ones included, then removes the queued ones and empties the queue.
 * Properties and events use separate maps, so the same name can exist in both.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Like PropertyChanger, but allows to subscribe callbacks to property/events, which are called only once.
/// </summary>
public class SubscribeProperty
{
    private Dictionary<string, object> _properties = new Dictionary<string, object>();
    private Dictionary<string, object> _events = new Dictionary<string, object>();
    private Dictionary<string, object> _delayedEvents = new Dictionary<string, object>();    // Lazy way to work around removing subscribers while delegate was called
    private Dictionary<string, object> _delayedProperties = new Dictionary<string, object>();

    public void SubscribeToProperty<T>(string propertyName, Action<T, T> callback)
    {
        // The list allows duplicates, so a callback subscribed twice runs twice per trigger.
        EnsureProperties<T>(propertyName, _properties).Add(callback);
    }

    public void SubscribeToEvent<T>(string eventName, Action<T> callback)
    {
        EnsureEvents<T>(eventName, _events).Add(callback);
    }

    public void UnsubscribeFromProperty<T>(string propertyName, Action<T, T> callback)
    {
        // Nothing is removed yet. Example: unsubscribing from "Score" and then setting "Score"
        // runs the callback once more, after which it is removed.
        EnsureProperties<T>(propertyName, _delayedProperties).Add(callback);
    }

    public void UnsubscribeFromEvent<T>(string eventName, Action<T> callback)
    {
        EnsureEvents<T>(eventName, _delayedEvents).Add(callback);
    }

    public void SetProperty<T>(ref T field, T value, string propertyName)
    {
        T oldValue = field;
        T newValue = value;
        field = value;
        // Triggers on every set, even when the value is unchanged.
        TriggerProperty<T>(propertyName, oldValue, newValue);
    }

    public void PublishEvent<T>(string eventName, T eventData)
    {
        TriggerEvent<T>(eventName, eventData);
    }

    private void TriggerProperty<T>(string propertyName, T oldValue, T newValue)
    {
        var callbacks = EnsureProperties<T>(propertyName, _properties);
        foreach (var call in callbacks)
        {
            call(oldValue, newValue);
        }
        var removedCallbacks = EnsureProperties<T>(propertyName, _delayedProperties);

        foreach (var call in removedCallbacks)
        {
            // Each queued entry removes one occurrence; queuing a callback that was never
            // subscribed has no effect.
            callbacks.Remove(call);
        }
        removedCallbacks.Clear();
    }

    private void TriggerEvent<T>(string eventName, T eventData)
    {
        var callbacks = EnsureEvents<T>(eventName, _events);
        foreach (var call in callbacks)
        {
            call(eventData);
        }
        var removedCallbacks = EnsureEvents<T>(eventName, _delayedEvents);

        foreach (var call in removedCallbacks)
        {
            callbacks.Remove(call);
        }
        removedCallbacks.Clear();
    }

    private List<Action<T, T>> EnsureProperties<T>(string propertyName, Dictionary<string, object> properties)
    {
        if (!properties.ContainsKey(propertyName))
        {
            properties.Add(propertyName, new List<Action<T, T>>());
        }
        // The cast gives null when the stored list was made for another T, e.g. subscribing to
        // "Score" with int and then setting it as float, so a type mismatch throws.
        List<Action<T, T>> callbackList = properties[propertyName] as List<Action<T, T>>;
        if (callbackList == null)
            throw new Exception("Wrong property subscription type.");
        return callbackList;
    }

    private List<Action<T>> EnsureEvents<T>(string eventName, Dictionary<string, object> events)
    {
        if (!events.ContainsKey(eventName))
        {
            events.Add(eventName, new List<Action<T>>());
        }
        List<Action<T>> callbackList = events[eventName] as List<Action<T>>;
        if (callbackList == null)
            throw new Exception("Wrong event subscription type.");
        return callbackList;
    }
}
