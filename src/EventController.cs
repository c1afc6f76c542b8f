/*
 * Holds one lazily created registry that maps each type argument to a single event object, which
 * is made on first request and reused afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventController {
    private static EventController _instance;
    private Dictionary<Type,object> _events = new Dictionary<Type,object>();
    private EventController() {
    }
    public static EventController Instance {
        get {
            if( _instance == null ) {
                _instance = new EventController();
            }
            return _instance;
        }
    }
    public EventBase<T> GetEvent<T>() {
        // Locking covers lookup and insert together, so two callers asking for the same T share
        // one object.
        lock(_events) {
            Type type = typeof(T);
            object retVal = null;
            if( _events.TryGetValue(type,out retVal) ) {
                return retVal as EventBase<T>;
            }
            EventBase<T> ob = new EventBase<T>();
            _events[type] = ob;
            return ob;
        }
    }
}
