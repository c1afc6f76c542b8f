/*
 * Adds a callback to a Unity EventTrigger by creating a new entry for the event type. Each call
 * appends a separate entry, even for an event type already present.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;

public static class EventTriggerExtensions {

  public static void AddListener(this EventTrigger eventTrigger, EventTriggerType eventType, Action<BaseEventData> callback) {
    var entry = new EventTrigger.Entry();
    entry.eventID = eventType;
    entry.callback = new EventTrigger.TriggerEvent();
    entry.callback.AddListener(new UnityAction<BaseEventData>(callback.Invoke));
    eventTrigger.triggers.Add(entry);
  }

}
