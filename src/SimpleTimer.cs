/*
 * One-shot countdown, advanced by calling Update each frame, that raises Fired once the delay runs
 * out; after Stop or firing it stays idle until FireAfter is called again.
 */
using System;
using UnityEngine;

public class SimpleTimer
{
    public event Action Fired = delegate { };

    private float _timeLeft;
    private bool _hasFired;

    public SimpleTimer()
    {
        Stop();
    }

    public void FireAfter(float delay)
    {
        _hasFired = false;
        _timeLeft = delay;
    }

    public void Stop()
    {
        _hasFired = true;
    }

    public void ResetAllSubscriptions()
    {
        Fired = delegate{};
    }

    public void Update()
    {
        if (_hasFired)
        {
            return;
        }

        if (_timeLeft > 0)
        {
            _timeLeft -= Time.deltaTime;
        }
        else
        {
            // Set before raising so that a handler can call FireAfter to rearm.
            _hasFired = true;
            Fired();
        }
    }
}
