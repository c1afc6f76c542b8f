/*
 * Wires the emoji feature for one battle: it creates the emoji model on the given connection and
 * connects the sender panel, the receiver list and its sound to it. An outgoing pick goes from the
 * sender view to the model and closes the chooser. An incoming emoji comes back from the model, is
 * turned into a sprite, published as a battle event with the sender's actor id and added to the
 * receiver list. DeInit releases what Init set up.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmojiController : MonoBehaviour
{
    [SerializeField]
    private EmojiDataHolder _emojiDataHolder;

    [SerializeField]
    private EmojiSenderView _emojiSenderView;

    [SerializeField]
    private EmojiReceiverView _emojiReceiverView;

    [SerializeField]
    private EmojiReceiverViewSound _emojiReceiverViewSound;

    [SerializeField]
    private Button _showEmojiButton;

    [SerializeField]
    private Button _hideEmojiButton;

    [SerializeField]
    private WidgetAnimator _emojiPanelAnimator;

    [SerializeField]
    private WidgetAnimator _emojiButtonAnimator;

    private EmojiModel _emojiModel;

    #region Unity
    public void Init(NetworkFacade connection)
    {
        // The model must exist before the sound component's Init, which subscribes to it.
        _emojiModel = new EmojiModel();
        _emojiModel.Init(connection);
        _emojiModel.EmojiAdded += OnEmojiAdded;

        _emojiSenderView.Init();
        _emojiSenderView.Clicked += OnEmojiSenderClicked;

        // Passes the receiver's own expiry (3 s) and record limit (4) into its base class.
        _emojiReceiverView.Init(EmojiReceiverView.ExpirationTime, EmojiReceiverView.RecordsLimit);
        _emojiReceiverViewSound.Init(EntryPoint.Instance.SoundManager, _emojiModel);

        _showEmojiButton.onClick.AddListener(ShowEmojiChooser);
        _hideEmojiButton.onClick.AddListener(HideEmojiChooser);

        // Snaps to the closed state without animation, so the panel starts hidden and the open
        // button visible.
        HideEmojiChooserInstantly();
    }

    private void OnEmojiAdded(int actorId, string modelId, string nick, string emojiId)
    {
        // The sprite is null when no sprite has this name, and is passed on as is.
        var emojiPicture = _emojiDataHolder.GetEmojiPicture(emojiId);
        var e = new Battle_PlayerEmojiAddedEvent(actorId, emojiPicture);
        EventController.Instance.GetEvent<Battle_PlayerEmojiAddedEvent>().Publish(e);
        _emojiReceiverView.AddItem(new EmojiRecordContext(nick, emojiPicture));
    }

    private void OnEmojiSenderClicked(string emojiId)
    {
        _emojiModel.SendEmoji(emojiId);
        HideEmojiChooser();
    }

    private void ShowEmojiChooser()
    {
        // Opening and closing swap which of the panel and the open button is shown.
        _emojiPanelAnimator.Animate(AnimationEvent.OnElementShow);
        _emojiButtonAnimator.Animate(AnimationEvent.OnElementHide);
    }

    private void HideEmojiChooser()
    {
        _emojiPanelAnimator.Animate(AnimationEvent.OnElementHide);
        _emojiButtonAnimator.Animate(AnimationEvent.OnElementShow);
    }

    private void HideEmojiChooserInstantly()
    {
        _emojiPanelAnimator.AnimateImmediate(AnimationEvent.OnElementHide);
        _emojiButtonAnimator.AnimateImmediate(AnimationEvent.OnElementShow);
    }

    public void DeInit()
    {
        _emojiSenderView.Clicked -= OnEmojiSenderClicked;
        _emojiSenderView.DeInit();

        _emojiReceiverView.DeInit();
        _emojiReceiverViewSound.DeInit();

        _emojiModel.EmojiAdded -= OnEmojiAdded;
        _emojiModel.DeInit();

        _showEmojiButton.onClick.RemoveListener(ShowEmojiChooser);
        _hideEmojiButton.onClick.RemoveListener(HideEmojiChooser);
    }
    #endregion
}
