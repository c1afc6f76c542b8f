/*
 * Gathers the joystick and five action buttons into one set of events for subscribers, and drops
 * all input while an emotion plays. Awake wires up the child controllers and the timer. Init and
 * DeInit start and stop the two on-screen areas, and OnDestroy unwires everything and stops the
 * timer.
 */
using System;
using UnityEngine;

public class InputController : MonoBehaviour
{
    [SerializeField]
    private ActionControllerArea _actionControllerArea;
    [SerializeField]
    private DirectionControllerArea _directionControllerArea;

    [SerializeField]
    private DirectionController _directionController;
    [SerializeField]
    private ActionController _throwController;
    [SerializeField]
    private ActionController _actionController;
    [SerializeField]
    private ActionController _interactionController;
    [SerializeField]
    private ActionController _emotionController;
    [SerializeField]
    private ActionController _jumpController;

    public event Action<Vector3> DirectionChanged = (a) => { };
    public event Action ActionPerformed = () => { };
    public event Action ThrowPerformed = () => { };
    public event Action EmotionPerformed = () => { };
    public event Action InteractionPerformed = () => { };
    public event Action JumpPerformed = () => { };

    private SimpleTimer _timer = new SimpleTimer();
    /// <summary>
    /// Set only by an emotion and cleared when the timer fires; while it is true, every button
    /// press and direction change is discarded, not queued.
    /// </summary>
    private bool _blocked;

    private void Awake()
    {
        _directionController.DirectionChanged += OnDirectionChanged;
        _actionController.ActionPerformed += OnActionPerformed;
        _throwController.ActionPerformed += OnThrowPerformed;
        _interactionController.ActionPerformed += OnInteractionPerformed;
        _emotionController.ActionPerformed += OnEmotionPerformed;
        _jumpController.ActionPerformed += OnJumpPerformed;

        _timer.Fired += OnFired;
    }

    public void Init()
    {
        _directionControllerArea.Init();
        _actionControllerArea.Init();
    }

    public void DeInit()
    {
        _directionControllerArea.DeInit();
        _actionControllerArea.DeInit();
    }

    private void Update()
    {
        _timer.Update();
    }

    private void OnFired()
    {
        _blocked = false;   
    }

    private void OnEmotionPerformed()
    {
        if (!_blocked)
        {
            _blocked = true;
            _timer.FireAfter(PlayersHandler.EmotionTime);

            // A zero direction stops the character for the emotion. Stick input during the block
            // is dropped, so movement resumes only with the first DirectionChanged after the block
            // ends.
            DirectionChanged.Invoke(Vector2.zero);
            EmotionPerformed.Invoke();
        }
    }

    private void OnJumpPerformed()
    {
        if (!_blocked)
        {
            // Jump, action, throw and interaction do not set the block themselves; each button
            // keeps only its own ActionController cooldown.
            JumpPerformed.Invoke();
        }
    }

    private void OnActionPerformed()
    {
        if (!_blocked)
        {
            ActionPerformed.Invoke();
        }
    }

    private void OnThrowPerformed()
    {
        if (!_blocked)
        {
            ThrowPerformed.Invoke();
        }
    }

    private void OnInteractionPerformed()
    {
        if (!_blocked)
        {
            InteractionPerformed.Invoke();
        }
    }

    private void OnDirectionChanged(Vector2 direction)
    {
        if (!_blocked)
        {
            // The joystick's y maps to world z, giving movement on the ground plane, so (0.6, 0.8)
            // becomes (0.6, 0, 0.8).
            DirectionChanged.Invoke(new Vector3(direction.x, 0, direction.y));
        }
    }

    private void OnDestroy()
    {
        _timer.Fired -= OnFired;
        _timer.Stop();

        _directionController.DirectionChanged -= OnDirectionChanged;
        _actionController.ActionPerformed -= OnActionPerformed;
        _throwController.ActionPerformed -= OnThrowPerformed;
        _interactionController.ActionPerformed -= OnInteractionPerformed;
        _emotionController.ActionPerformed -= OnEmotionPerformed;
        _jumpController.ActionPerformed -= OnJumpPerformed;
    }
}
