using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every window GameUIController shows. DataContext holds the context passed to the show and
/// is set before OnShowBegin; every override calls its base.
/// </summary>
public class UIWindowBase : MonoBehaviour
{
    public Dictionary<string, object> DataContext { get; set; }

    protected virtual void Awake()
    {
    }

    protected virtual void Update()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Called right after the window is activated.
    /// </summary>
    public virtual void OnShowBegin()
    {
    }

    /// <summary>
    /// Called right before the window is deactivated.
    /// </summary>
    public virtual void OnHideEnd()
    {
    }

    /// <summary>
    /// Called for the back key while this window is the current one.
    /// </summary>
    public virtual void OnBackPressed()
    {
    }
}
