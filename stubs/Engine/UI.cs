// Stand-in for the Unity engine (part 7): UI controls, UnityEvents and pointer events. Controls keep
// Unity's rules: a click reaches onClick only on an active, enabled, interactable button; Toggle, Slider
// (clamped to 0..1) and InputField raise onValueChanged only when the value changes; listeners are
// invoked over a copy of the list. What the screen shows and the typed input are in Screen.cs.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine {
  public class CanvasGroup : Behaviour {
    [SerializeField] float _alpha = 1f;
    [SerializeField] bool _blocksRaycasts = true;
    public float alpha { get => _alpha; set => _alpha = value; }
    public bool blocksRaycasts { get => _blocksRaycasts; set => _blocksRaycasts = value; }
  }

  public static class RectTransformUtility {
    /// <summary>UI positions are screen pixels (an overlay canvas): the point relative to the rect's position.</summary>
    public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
      // The cam argument is ignored and the result is always true; the point is only offset by the
      // rect's position, without the pivot, rotation and scale that Unity applies.
      localPoint = screenPoint - (Vector2)rect.position;
      return true;
    }
  }
}

namespace UnityEngine.Events {
  public delegate void UnityAction();
  public delegate void UnityAction<T0>(T0 arg0);
  public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

  public class UnityEvent {
    readonly List<UnityAction> _listeners = new List<UnityAction>();
    public void AddListener(UnityAction call) => _listeners.Add(call);
    public void RemoveListener(UnityAction call) => _listeners.Remove(call);
    public void RemoveAllListeners() => _listeners.Clear();
    public void Invoke() {
      foreach (var listener in _listeners.ToList()) listener();
    }
  }

  public class UnityEvent<T0> {
    readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
    public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
    public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
    public void Invoke(T0 arg0) {
      foreach (var listener in _listeners.ToList()) listener(arg0);
    }
  }
}

namespace UnityEngine.EventSystems {
  public interface IEventSystemHandler { }
  public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
  public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
  public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
  public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

  public class BaseEventData { }

  /// <summary>Screen positions in pixels, origin bottom left.</summary>
  public class PointerEventData : BaseEventData {
    public Vector2 position { get; set; }
    public Vector2 pressPosition { get; set; }
  }

  public enum EventTriggerType { PointerDown, PointerUp, PointerClick, Drag }

  /// <summary>
  /// Implements none of the pointer handler interfaces, so pointer events never reach it and its
  /// triggers never fire, unlike Unity's EventTrigger.
  /// </summary>
  public class EventTrigger : MonoBehaviour {
    public class TriggerEvent : UnityEvent<BaseEventData> { }
    public class Entry {
      public EventTriggerType eventID;
      public TriggerEvent callback = new TriggerEvent();
    }
    public List<Entry> triggers { get; set; } = new List<Entry>();
  }
}

namespace UnityEngine.UI {
  public class Graphic : MonoBehaviour {
    [SerializeField] Color _color = Color.white;
    public Color color { get => _color; set => _color = value; }
  }

  public class Text : Graphic {
    [SerializeField] string _text = "";
    public string text { get => _text; set => _text = value ?? ""; }
  }

  public class Image : Graphic {
    [SerializeField] Sprite _sprite;
    [SerializeField] float _fillAmount = 1f;
    public Sprite sprite { get => _sprite; set => _sprite = value; }
    public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
  }

  public class Selectable : MonoBehaviour {
    [SerializeField] bool _interactable = true;
    public bool interactable { get => _interactable; set => _interactable = value; }
    internal bool TakesInput => _interactable && enabled && gameObject.activeInHierarchy;
  }

  public class Button : Selectable, IPointerClickHandler {
    public class ButtonClickedEvent : UnityEvent { }
    ButtonClickedEvent _onClick = new ButtonClickedEvent();
    public ButtonClickedEvent onClick { get => _onClick; set => _onClick = value; }

    /// <summary>A click raises onClick only while the button is active, enabled and interactable.</summary>
    public void OnPointerClick(PointerEventData eventData) {
      if (TakesInput) _onClick.Invoke();
    }
  }

  public class Toggle : Selectable {
    public class ToggleEvent : UnityEvent<bool> { }
    [SerializeField] bool _isOn;
    public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
    public bool isOn {
      get => _isOn;
      set {
        if (_isOn == value) return;
        _isOn = value;
        onValueChanged.Invoke(value);
      }
    }
  }

  public class Slider : Selectable {
    public class SliderEvent : UnityEvent<float> { }
    [SerializeField] float _value;
    public SliderEvent onValueChanged { get; set; } = new SliderEvent();
    public float value {
      get => _value;
      set {
        // Clamped to a fixed 0..1 with no rounding; Unity clamps to minValue..maxValue, which
        // default to 0 and 1, and rounds when wholeNumbers is set.
        var clamped = Mathf.Clamp01(value);
        if (_value == clamped) return;
        _value = clamped;
        onValueChanged.Invoke(clamped);
      }
    }
  }

  public class InputField : Selectable {
    public class OnChangeEvent : UnityEvent<string> { }
    [SerializeField] string _text = "";
    public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
    public string text {
      get => _text;
      set {
        value = value ?? "";
        if (_text == value) return;
        _text = value;
        onValueChanged.Invoke(value);
      }
    }
  }

  public class ScrollRect : MonoBehaviour {
    /// <summary>
    /// Only stores what is set; Unity works it out from the content's layout and moves the content
    /// when it is set.
    /// </summary>
    public float verticalNormalizedPosition { get; set; } = 1f;
  }
}

namespace UnityEngine.Assertions {
  /// <summary>The namespace is imported by the game; nothing in it is called.</summary>
  public static class Assert { }
}
