/*
 * Plays a short click sound through the shared sound manager when a pointer is pressed on this
 * object's Button, but only while that Button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClickSounder : MonoBehaviour, IPointerDownHandler
{
    public const string ClipName = "button_click";
    public const string ChannelName = "channel_click";

    private Button _associatedButton;

    void Start()
    {
        _associatedButton = GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (_associatedButton.interactable)
        {
            // All clicks share one channel, so a new press restarts that channel's sound instead
            // of layering another copy.
            EntryPoint.Instance.SoundManager.PlaySound(ChannelName, ClipName, false);
        }
    }
}
