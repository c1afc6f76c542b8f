/*
 * Shows an item's sprite on a button, choosing the normal or locked picture in Reload, and raises
 * Clicked with itself on each press; OnDestroy removes the Awake listener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MagicWidget : MonoBehaviour
{
    /// <summary>
    /// The empty default delegate lets Clicked be invoked without a null check.
    /// </summary>
    public event Action<MagicWidget> Clicked = delegate { };

    [SerializeField]
    Image _picture;

    [SerializeField]
    Button _button;

    public ItemInfo AssociatedItemInfo
    {
        get;
        private set;
    }

    void Awake()
    {
        _button.onClick.AddListener(ActionButtonHandler);
    }

    public void Reload(ItemInfo itemInfo,
                       MagicState magicState)
    {
        AssociatedItemInfo = itemInfo;

        // Any state other than Accessible shows the locked picture.
        _picture.sprite = magicState == MagicState.Accessible ? itemInfo.itemPicture : itemInfo.itemPictureLocked;
    }

    void ActionButtonHandler()
    {
        Clicked(this);
    }

    public void OnDestroy()
    {
        _button.onClick.RemoveListener(ActionButtonHandler);
    }
}
