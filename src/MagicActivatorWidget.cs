/*
 * Drives one magic slot button. Init shows the item's picture, or an empty transparent slot for
 * the fake item id. UseBlock locks the slot for a given time while a ticker writes the remaining
 * time into a text. DeadBlock locks the slot without a countdown. Locking swaps in the locked
 * picture and disables the button; when the timer fires, Unblock restores the normal picture and
 * enables the button again. Clicks are forwarded through Clicked with the stored ItemInfo, and
 * Update must run each frame so the timer and ticker advance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MagicActivatorWidget : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler, so Clicked can be raised without a null check.
    /// </summary>
    public event Action<ItemInfo> Clicked = _ => { };

    [SerializeField]
    private MagicType _magicType;
    [SerializeField]
    private Image _magicImage;
    [SerializeField]
    private Button _actionButton;
    [SerializeField]
    private Text _emptySlotText;
    [SerializeField]
    private Text _blockingTimeText;

    private Color _transparentColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    private Color _opagueColor      = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    private PrimitiveTimer _blockingTimer = new PrimitiveTimer();
    private PrimitiveTicker _blockingTicker = new PrimitiveTicker();

    public ItemInfo MagicInfo
    {
        get;
        private set;
    }

    public MagicType MagicType
    {
        get
        {
            return _magicType;
        }
    }

    private void Awake()
    {
        _actionButton.onClick.AddListener(ActionButtonHandler);
        _emptySlotText.text = LocalizationManager.Instance.GetLocalization("window.battle.empty_slot");
        _blockingTicker.Ticked += OnTick;
    }

    public void Init(ItemInfo magicInfo, bool isAvailable)
    {
        MagicInfo = magicInfo;
        // The fake item id marks an empty slot. The image becomes transparent with no sprite and
        // the button is disabled, whatever isAvailable says.
        if (magicInfo.itemId == MagicInfoHelper.FakeMagicItemId)
        {
            _magicImage.color = _transparentColor;
            _magicImage.sprite = null;
            _actionButton.interactable = false;
        }
        else
        {
            _magicImage.color = _opagueColor;
            _magicImage.sprite = isAvailable ? magicInfo.itemPicture : magicInfo.itemPictureLocked;
            _actionButton.interactable = isAvailable;
        }

        // Hides the countdown text and stops the blocking timer left over from an earlier
        // UseBlock.
        UnsetTicking();
    }

    public void UseBlock(float magicBlockingTime)
    {
        SetBlocking();
        SetTicking(magicBlockingTime);
        // When the timer fires after magicBlockingTime seconds, Unblock puts back the normal
        // picture and enables the button.
        _blockingTimer.FireAfter(magicBlockingTime, Unblock);
    }

    public void DeadBlock()
    {
        SetBlocking();
        // Locks the slot without starting a countdown, and also stops any timer that is already
        // running.
        UnsetTicking();
    }

    private void SetTicking(float tickingTime)
    {
        _blockingTicker.SetTicking(tickingTime);
        _blockingTimeText.enabled = true;
    }

    private void SetBlocking()
    {
        _magicImage.sprite = MagicInfo.itemPictureLocked;
        _actionButton.interactable = false;
    }

    private void UnsetTicking()
    {
        _blockingTimeText.enabled = false;
        _blockingTimer.Stop();
    }

    private void OnTick(string formatedTimeleft)
    {
        _blockingTimeText.text = formatedTimeleft;
    }

    private void Unblock()
    {
        UnsetBlocking();
        UnsetTicking();
    }

    private void UnsetBlocking()
    {
        _magicImage.sprite = MagicInfo.itemPicture;
        _actionButton.interactable = true;
    }

    private void ActionButtonHandler()
    {
        Clicked(MagicInfo);
    }

    /// <summary>
    /// Both helpers are advanced only here, so the countdown and the unlock make progress only
    /// while this component updates.
    /// </summary>
    private void Update()
    {
        _blockingTimer.Update();
        _blockingTicker.Update();
    }

    /// <summary>
    /// Removes the button and ticker handlers that Awake added.
    /// </summary>
    private void OnDestroy()
    {
        _actionButton.onClick.RemoveListener(ActionButtonHandler);
        _blockingTicker.Ticked -= OnTick;
    }
}
