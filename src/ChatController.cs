/*
 * Wraps the battle chat. Init creates a ChatModel on the given connection and binds the view and
 * sound components to it. The controller re-raises the model's incoming messages as its own
 * MessageAdded, and Show and Hide play the panel animations and raise ChatShown or ChatHidden.
 * DeInit releases the view, sound and model.
 */
using System;
using UnityEngine;

public class ChatController : MonoBehaviour
{
    [SerializeField]
    private ChatView _chatViewInstance = null;
    [SerializeField]
    private ChatViewSound _chatViewSoundInstance = null;

    private ChatModel _chatModel = null;
    private WidgetAnimator _widgetAnimator = null;

    public event Action<int, string, string, string> MessageAdded = (int a, string b, string c, string d) => { };
    public event Action ChatShown = () => { };
    public event Action ChatHidden = () => { };

    private void Awake()
    {
        // The WidgetAnimator must be on the same GameObject; it is looked up once here.
        _widgetAnimator = GetComponent<WidgetAnimator>();
    }

    public void Init(NetworkFacade connection)
    {
        _chatModel = new ChatModel();
        _chatModel.Init(connection);
        _chatModel.MessageAdded += OnMessageAdded;
        _chatViewInstance.Init(_chatModel);
        _chatViewSoundInstance.Init(EntryPoint.Instance.SoundManager, this, _chatModel);
    }

    private void OnMessageAdded(int actorId, string modelId, string nick, string message)
    {
        MessageAdded(actorId, modelId, nick, message);
    }

    public void Show()
    {
        _widgetAnimator.Animate(AnimationEvent.OnElementShow);
        ChatShown();
    }

    public void Hide(bool immediate)
    {
        // An immediate hide skips the animation; ChatHidden fires in both cases, right after the
        // animation call.
        if (immediate)
        {
            _widgetAnimator.AnimateImmediate(AnimationEvent.OnElementHide);
        }
        else
        {
            _widgetAnimator.Animate(AnimationEvent.OnElementHide);
        }

        ChatHidden();
    }

    public void DeInit()
    {
        _chatViewInstance.DeInit();
        _chatViewSoundInstance.DeInit();
        _chatModel.MessageAdded -= OnMessageAdded;
        _chatModel.DeInit();
    }
}
