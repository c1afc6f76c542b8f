/*
 * Draws a screen-space label for one unit. The label shows the nickname and health above the unit,
 * or becomes an arrow at the local player that points toward a unit off screen. Init takes the
 * unit model, subscribes to its health and death notices and to the emoji event, fills the texts
 * and picks the first display mode; LateUpdate then moves the widget every frame. The arrow needs
 * SetLocalUserModel first, and until then an off-screen unit's widget is parked far outside the
 * view. On death the widget unsubscribes through Deinit and is recycled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerVisualInfo : MonoBehaviour
{
    // Constants
    public const int SafePixelMargin = 40;

    // Fields
    [Header("Display groups")]
    [SerializeField] private CanvasGroup _mainGroup;
    [SerializeField] private CanvasGroup _arrowGroup;
    [SerializeField] private UIProgressBar _healthBar;
    [SerializeField] private Image _healthFill;
    [SerializeField] private Text _nickText;
    [SerializeField] private Text _rageText;
    [SerializeField] private Image _emojiPicture;
    [SerializeField] private Sprite _plusSign;
    [SerializeField] private WidgetAnimator _emojiAnimator;
    /// <summary>
    /// Lifts the screen anchor 4 units above the unit's origin.
    /// </summary>
    private readonly Vector3 _infoShift = new Vector3(0f, 4f, 0f);
    private readonly Vector3 _offVector = new Vector3(10000f, 10000f, 0f);
    private readonly Color _emojiColor = Color.white;
    private readonly Color _healthColor = Color.green;
    private UnitModelBase _unitModel;
    private UnitModelBase _localUserModel;

    // Fields
    private Camera _mainCamera;
    private bool _inited;
    private bool _isDisplayModeFull;
    private bool _selfModel;

    // Methods
    public void Init(UnitModelBase unitModel)
    {
        _unitModel = unitModel;
        _mainCamera = Camera.main;
        _unitModel.SubscribeProperty.SubscribeToProperty<float>("health", OnUnitHealthChanged);
        _unitModel.SubscribeProperty.SubscribeToEvent<bool>("death", OnUnitDeathPublished);
        EventController.Instance.GetEvent<Battle_PlayerEmojiAddedEvent>().Subscribe(OnPlayerEmojiAddedEvent);
        InitVisualInfo(_unitModel);
        // The local player's own label always uses full mode, never the arrow, wherever it is on
        // screen.
        _selfModel = EntryPoint.Instance.UserModel.Id == _unitModel.UserId;
        if (_selfModel)
        {
            // Force applies the alphas even when the cached flag already matches, since that flag
            // starts false on a fresh widget.
            SetDisplayMode(true, true);
        }
        else
        {
            var playerScreenPosition = _mainCamera.WorldToScreenPoint(_unitModel.transform.position + _infoShift);
            var onScreen = IsOnScreen(playerScreenPosition);
            SetDisplayMode(onScreen, true);
        }
        _inited = true;
    }

    public void SetLocalUserModel(UnitModelBase localUserModel)
    {
        _localUserModel = localUserModel;
    }

    private void ShowEmoji(Sprite emojiSprite, Color emojiColor)
    {
        if (_emojiPicture == null) return;
        if (_emojiAnimator == null) return;
        _emojiPicture.sprite = emojiSprite;
        _emojiPicture.color = emojiColor;
        _emojiAnimator.Animate(AnimationEvent.OnElementShow);
    }

    private void OnPlayerEmojiAddedEvent(Battle_PlayerEmojiAddedEvent emojiData)
    {
        if (emojiData.ActorId != _unitModel.UserId) return;
        ShowEmoji(emojiData.EmojiSprite, _emojiColor);
    }

    private void OnUnitHealthChanged(float oldHealth, float newHealth)
    {
        UpdateVisualInfo(oldHealth, newHealth);
    }

    private void UpdateVisualInfo(float oldHealth, float newHealth)
    {
        // Health is shown as a share of PlayersHandler.DefaultHealth, which is 100. Health 45
        // gives fill 0.45 and text "45". Any rise in health also flashes the plus sign.
        _healthBar.fillAmount = newHealth / PlayersHandler.DefaultHealth;
        _rageText.text = Mathf.RoundToInt((newHealth / PlayersHandler.DefaultHealth) * 100f).ToString();
        if (newHealth > oldHealth) ShowEmoji(_plusSign, _healthColor);
    }

    private void InitVisualInfo(UnitModelBase unitModel)
    {
        var color = unitModel.ModelColor.ProjectFloatToColors();
        _nickText.text = unitModel.Nick;
        _nickText.color = color;
        _healthBar.fillAmount = unitModel.Health / PlayersHandler.DefaultHealth;
        _rageText.text = Mathf.RoundToInt((unitModel.Health / PlayersHandler.DefaultHealth) * 100f).ToString();
        _healthFill.color = color;
    }

    /// <summary>
    /// LateUpdate runs after every Update of the frame, so units moved in Update are already placed
    /// when the label follows them.
    /// </summary>
    private void LateUpdate()
    {
        if (!_inited || _unitModel == null) return;
        UpdateInfoPosition();
    }

    private void UpdateInfoPosition()
    {
        var playerScreenPosition = _mainCamera.WorldToScreenPoint(_unitModel.transform.position + _infoShift);
        if (_selfModel)
        {
            SetDisplayMode(true, false);
            transform.position = playerScreenPosition;
            transform.rotation = Quaternion.identity;
            return;
        }
        // Another unit shows full mode inside the margin. Outside it, the arrow sits at the local
        // player turned toward the unit, or the widget is parked when there is no local model.
        var onScreen = IsOnScreen(playerScreenPosition);
        SetDisplayMode(onScreen, false);
        if (onScreen)
        {
            transform.position = playerScreenPosition;
            transform.rotation = Quaternion.identity;
        }
        else if (_localUserModel != null)
        {
            var localScreenPosition = _mainCamera.WorldToScreenPoint(_localUserModel.transform.position + _infoShift);
            transform.position = localScreenPosition;
            transform.rotation = Quaternion.Euler(0f, 0f, GetArrowTwist(_unitModel));
        }
        else
        {
            transform.position = _offVector;
        }
    }

    private bool IsOnScreen(Vector3 screenPosition)
    {
        // A point counts as on screen only when it lies more than 40 pixels inside every edge. On
        // a 1920 by 1080 screen, x must be between 40 and 1880 and y between 40 and 1040, both
        // exclusive.
        var xOnScreen = screenPosition.x > SafePixelMargin && screenPosition.x < Screen.width - SafePixelMargin;
        var yOnScreen = screenPosition.y > SafePixelMargin && screenPosition.y < Screen.height - SafePixelMargin;
        return xOnScreen && yOnScreen;
    }

    private void SetDisplayMode(bool isFull, bool force)
    {
        // The cached mode skips alpha writes while the mode stays the same; force bypasses the
        // cache.
        if (_isDisplayModeFull == isFull && !force) return;
        _isDisplayModeFull = isFull;
        // Full mode shows the main group and hides the arrow group; the other mode is the reverse.
        _mainGroup.alpha = isFull ? 1f : 0f;
        _arrowGroup.alpha = isFull ? 0f : 1f;
    }

    private float GetArrowTwist(UnitModelBase model)
    {
        if (_localUserModel != null)
        {
            var localTransform = _localUserModel.transform;
            var playerTransform = model.transform;
            var playerIndicator = playerTransform.position - localTransform.position;
            // The offset is flattened onto the ground plane as x and z and measured as a signed
            // angle from screen up. A unit straight along +x gives -90, which turns the widget 90
            // degrees clockwise.
            var vector = new Vector2(playerIndicator.x, playerIndicator.z).normalized;
            return Vector2.SignedAngle(Vector2.up, vector);
        }

        // Without a local model there is no reference point, so the widget stays unrotated.
        return 0f;
    }

    private void OnUnitDeathPublished(bool extraData)
    {
        // Deinit runs first, so the widget is unsubscribed and blank before the object is
        // recycled.
        Deinit();
        gameObject.Recycle();
    }

    public void Deinit()
    {
        // Resets the texts and fill so a reused widget starts blank. _unitModel must still be set,
        // since the unsubscribe calls below go through it.
        _nickText.text = string.Empty;
        _healthBar.fillAmount = 1f;
        _localUserModel = null;
        _inited = false;
        _unitModel.SubscribeProperty.UnsubscribeFromProperty<float>("health", OnUnitHealthChanged);
        _unitModel.SubscribeProperty.UnsubscribeFromEvent<bool>("death", OnUnitDeathPublished);
        EventController.Instance.GetEvent<Battle_PlayerEmojiAddedEvent>().Unsubscribe(OnPlayerEmojiAddedEvent);
    }
}
