/*
 * Runs one callback after a delay, driven by calling Update each frame; FireAfter replaces any
 * pending callback.
 */
using System;
using UnityEngine;

public class PrimitiveTimer
{
    private Action _action = delegate{};
    private float _timeLeft;
    public bool IsRunning;

    public PrimitiveTimer()
    {
        Stop();
    }

    public void FireAfter(float delay, Action action)
    {
        _action = action;
        IsRunning = true;
        _timeLeft = delay;
    }

    public void Stop()
    {
        IsRunning = false;
    }

    public void Update()
    {
        if (!IsRunning)
        {
            return;
        }

        if (_timeLeft > 0)
        {
            _timeLeft -= Time.deltaTime;
        }
        else
        {
            // Cleared before the callback so it can call FireAfter to restart; a delay of 0 fires
            // on the first Update.
            IsRunning = false;
            _action();
        }
    }
}
