/*
 * Shows the splash screen and calls back once it ends. GoDiego stores the callback and starts the
 * show animation. Either the animation's completion event or the skip button then leads to
 * OnAnimationComplete.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class SplashScreenController : MonoBehaviour {

  [SerializeField]
  private Button _skipButton;

  [SerializeField]
  private GameObject _splashScreen;
  
  [SerializeField]
  private WidgetAnimator _splashAnimator;

  private bool _done;

  private Action _onComplete;

  
  void Start () {
    this._skipButton.onClick.AddListener(this.OnSkipButtonClicked);
    this._splashAnimator.Subscribe(AnimationEvent.OnElementShow, this.OnAnimationComplete);
    // Hides the splash, unless GoDiego has already shown it before this Start.
    if (this._onComplete == null) {
      this.Reset();
    }
  }

  public void GoDiego(Action onComplete) {
    this._onComplete = onComplete;
    
    this._splashScreen.SetActive(true);
    this._splashAnimator.Animate(AnimationEvent.OnElementShow);
  }
  
  
  private void Reset() {
    this._splashScreen.SetActive(false);
  }

  private void OnSkipButtonClicked() {
    this.OnAnimationComplete();
  }

  private void OnAnimationComplete() {
    // The _done flag makes the callback run at most once, even if the skip button is pressed and
    // the animation later finishes too.
    if (this._done) {
      return;
    }
    this._done = true;
    this.Reset();
    this._onComplete.Invoke();
  }

  void OnDestroy() {
    this._skipButton.onClick.RemoveListener(this.OnSkipButtonClicked);
    this._splashAnimator.Unsubscribe(AnimationEvent.OnElementShow, this.OnAnimationComplete);
  }
}
