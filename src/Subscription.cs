/*
 * Wraps a value that notifies subscribers on each assignment and can remove itself from an owner
 * dictionary by key.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Subscription<T> {
    /// <summary>
    /// The field target keeps handlers out of serialization, so a deserialized instance starts with
    /// no subscribers.
    /// </summary>
    [field: NonSerialized] public event Action<T> onValueChanged;
    
    T _value;
    Dictionary<string, object> _owner;
    string _detachKey;

    public Subscription(T value, Dictionary<string, object> owner, string detachKey) {
        _detachKey = detachKey;
        _owner = owner;
        _value = value;
    }

    public void Detach() {
        _owner.Remove(_detachKey);
        onValueChanged = null;
    }

    public T Value {
        get { return _value; }
        set {
            _value = value;
            // Fires on every set, even when the new value equals the old one.
            if (onValueChanged != null)
                onValueChanged(_value);
        }
    }

    public override string ToString() {
        return Value.ToString();
    }
}
