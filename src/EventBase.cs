using System;
using System.Collections.Generic;

/// <summary>
/// Subscriber list for one event type. A handler can be added only once and removed only if
/// present; both misuses throw.
/// </summary>
public class EventBase<T>
{

  private List<Action<T>> _subscriberHandlers = new List<Action<T>>();

  public void Subscribe(Action<T> eventHandler)
  {
    if (eventHandler == null)
    {
      throw new ArgumentException("eventHandler is null");
    }

    lock (_subscriberHandlers)
    {
      if (!_subscriberHandlers.Contains(eventHandler))
      {
        _subscriberHandlers.Add(eventHandler);
      }
      else
      {
        throw new ArgumentException("eventHandler is already in the subscribers list");
      }
    }

  }

  public void Unsubscribe(Action<T> eventHandler)
  {
    if (eventHandler == null)
    {
      throw new ArgumentException("eventHandler is null");
    }

    lock (_subscriberHandlers)
    {
      if (_subscriberHandlers.Contains(eventHandler))
      {
        _subscriberHandlers.Remove(eventHandler);
      }
      else
      {
        throw new ArgumentException("eventHandler is not found in the subscribers list");
      }
    }
  }

  /// <summary>
  /// Handlers run while the lock is held, over a copy of the list taken at the start, so a handler
  /// may subscribe or unsubscribe during Publish.
  /// </summary>
  public void Publish(T argument)
  {
    lock (_subscriberHandlers)
    {
      foreach (var handler in _subscriberHandlers.ToArray())
      {
        handler.Invoke(argument);
      }
    }
  }

}
