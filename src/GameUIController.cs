using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns every window: the prefabs are all instantiated hidden in Awake, so GetWindowInstance returns
/// windows that already ran Awake. One window is current at a time, found by its class name; the
/// loading and confirmation windows (children of this prefab) show over it. Also routes the back key
/// and drives ConsoleVisualizer.
/// </summary>
public class GameUIController : MonoBehaviour
{
    [SerializeField] private List<UIWindowBase> _windowPrefabs;
    [SerializeField] private LoadingWindow _loadingWindow;
    [SerializeField] private ConfirmationWindow _confirmationWindow;

    private static GameUIController _instance;

    private readonly Dictionary<string, UIWindowBase> _windows = new Dictionary<string, UIWindowBase>();
    private readonly ConsoleVisualizer _consoleVisualizer = new ConsoleVisualizer();
    private UIWindowBase _currentWindow;

    private void Awake()
    {
        _instance = this;
        foreach (var prefab in _windowPrefabs)
        {
            var window = Instantiate(prefab, transform);
            window.name = prefab.GetType().Name;
            window.gameObject.SetActive(false);
            _windows.Add(window.name, window);
        }
        _loadingWindow.gameObject.SetActive(false);
        _confirmationWindow.gameObject.SetActive(false);
    }

    /// <summary>
    /// The back key goes to an open confirmation first, otherwise to the current window.
    /// </summary>
    private void Update()
    {
        _consoleVisualizer.Update();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            UIWindowBase target = _confirmationWindow.gameObject.activeSelf ? _confirmationWindow : _currentWindow;
            if (target != null)
            {
                target.OnBackPressed();
            }
        }
    }

    /// <summary>
    /// The current window is set before OnShowBegin, so a show may change the window again.
    /// </summary>
    public static void ChangeWindow(string windowName, Dictionary<string, object> context = null)
    {
        if (_instance._currentWindow != null)
        {
            Hide(_instance._currentWindow);
        }
        _instance._currentWindow = _instance._windows[windowName];
        Show(_instance._currentWindow, context);
    }

    public static UIWindowBase GetWindowInstance(string windowName)
    {
        return _instance._windows[windowName];
    }

    public static void ShowLoadingWindow(Dictionary<string, object> context = null)
    {
        if (!_instance._loadingWindow.gameObject.activeSelf)
        {
            Show(_instance._loadingWindow, context);
        }
    }

    public static void HideLoadingWindow()
    {
        if (_instance._loadingWindow.gameObject.activeSelf)
        {
            Hide(_instance._loadingWindow);
        }
    }

    /// <summary>
    /// The title is a localization key; the message is a key or final text. Without onDecline the
    /// dialog has only the accept button. A new dialog replaces an open one.
    /// </summary>
    public static void ShowConfirmationWindow(string titleKey, string message, Dictionary<string, object> context,
                                              Action onAccept, Action onDecline = null)
    {
        _instance._confirmationWindow.Init(titleKey, message, onAccept, onDecline);
        Show(_instance._confirmationWindow, context);
    }

    private static void Show(UIWindowBase window, Dictionary<string, object> context)
    {
        window.DataContext = context ?? new Dictionary<string, object>();
        window.gameObject.SetActive(true);
        window.OnShowBegin();
    }

    private static void Hide(UIWindowBase window)
    {
        window.OnHideEnd();
        window.gameObject.SetActive(false);
    }
}
