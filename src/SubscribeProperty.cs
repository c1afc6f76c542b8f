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

    /// <summary>
    /// Each name is bound to one generic type; using it with a different T throws "Wrong ...
    /// subscription type".
    /// </summary>
    public void SubscribeToProperty<T>(string propertyName, Action<T, T> callback)
    {
        var list_ = EnsureProperties<T>(propertyName, _properties);
        list_.Add(callback);
    }

    public void SubscribeToEvent<T>(string eventName, Action<T> callback)
    {
        var list_ = EnsureEvents<T>(eventName, _events);
        list_.Add(callback);
    }

    /// <summary>
    /// Removal is deferred to the next trigger of this name, so unsubscribing is safe from inside a
    /// callback, and the callback still runs that one time.
    /// </summary>
    public void UnsubscribeFromProperty<T>(string propertyName, Action<T, T> callback)
    {
        var list_ = EnsureProperties<T>(propertyName, _delayedProperties);
        list_.Add(callback);
    }

    public void UnsubscribeFromEvent<T>(string eventName, Action<T> callback)
    {
        var list_ = EnsureEvents<T>(eventName, _delayedEvents);
        list_.Add(callback);
    }

    public void SetProperty<T>(ref T field, T value, string propertyName)
    {
        T oldValue = field;
        T newValue = value;
        field = value;
        TriggerProperty<T>(propertyName, oldValue, newValue);
    }

    public void PublishEvent<T>(string eventName, T eventData)
    {
        TriggerEvent<T>(eventName, eventData);
    }

    private void TriggerProperty<T>(string propertyName, T oldValue, T newValue)
    {
        // The callback list must not be changed during this loop; subscribing from inside a
        // callback throws.
        var list_ = EnsureProperties<T>(propertyName, _properties);
        foreach (var call in list_)
        {
            call(oldValue, newValue);
        }
        var list1_ = EnsureProperties<T>(propertyName, _delayedProperties);

        // Deferred removals apply only after every callback has run, so each callback receives the
        // current change.
        foreach (var call in list1_)
        {
            list_.Remove(call);
        }
        list1_.Clear();
    }

    private void TriggerEvent<T>(string eventName, T eventData)
    {
        var list_ = EnsureEvents<T>(eventName, _events);
        foreach (var call in list_)
        {
            call(eventData);
        }
        var list1_ = EnsureEvents<T>(eventName, _delayedEvents);

        foreach (var call in list1_)
        {
            list_.Remove(call);
        }
        list1_.Clear();
    }

    private List<Action<T, T>> EnsureProperties<T>(string protertyName, Dictionary<string, object> properties)
    {
        if (!properties.ContainsKey(protertyName))
        {
            properties.Add(protertyName, new List<Action<T, T>>());
        }
        List<Action<T, T>> callbackList = properties[protertyName] as List<Action<T, T>>;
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
