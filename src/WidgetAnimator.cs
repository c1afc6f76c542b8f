using System;
using UnityEngine;

/// <summary>
/// The two animations of a WidgetAnimator. Global, so it wins over UnityEngine.AnimationEvent in files
/// that use UnityEngine.
/// </summary>
public enum AnimationEvent
{
    OnElementShow,
    OnElementHide,
}

/// <summary>
/// Plays a short show or hide of its object, then runs the callbacks subscribed for that animation.
/// Show activates the object at the start; hide deactivates it at the end.
/// </summary>
public class WidgetAnimator : MonoBehaviour
{
    [SerializeField] private float _duration = 0.3f;

    private readonly Action[] _callbacks = new Action[2];
    private AnimationEvent _playing;
    private bool _isPlaying;
    private float _timeLeft;

    public void Subscribe(AnimationEvent animationEvent, Action onComplete)
    {
        _callbacks[(int)animationEvent] += onComplete;
    }

    public void Unsubscribe(AnimationEvent animationEvent, Action onComplete)
    {
        _callbacks[(int)animationEvent] -= onComplete;
    }

    /// <summary>
    /// An object that is inactive in the hierarchy gets no Update, so there the animation ends at
    /// once (a hide of a hidden splash or form still completes).
    /// </summary>
    public void Animate(AnimationEvent animationEvent)
    {
        if (animationEvent == AnimationEvent.OnElementShow)
        {
            gameObject.SetActive(true);
        }
        if (!gameObject.activeInHierarchy)
        {
            AnimateImmediate(animationEvent);
            return;
        }
        _playing = animationEvent;
        _timeLeft = _duration;
        _isPlaying = true;
    }

    /// <summary>
    /// The callbacks run after the state is final, so one may start the next animation (a loop).
    /// </summary>
    public void AnimateImmediate(AnimationEvent animationEvent)
    {
        _isPlaying = false;
        gameObject.SetActive(animationEvent == AnimationEvent.OnElementShow);
        var callbacks = _callbacks[(int)animationEvent];
        if (callbacks != null)
        {
            callbacks();
        }
    }

    private void Update()
    {
        if (!_isPlaying)
        {
            return;
        }
        _timeLeft -= Time.deltaTime;
        if (_timeLeft <= 0f)
        {
            AnimateImmediate(_playing);
        }
    }
}
