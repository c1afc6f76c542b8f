/*
 * Keeps named countdowns, each with a callback that receives the timer's name; Update must be
 * called with the elapsed time. SetTimer with an existing name replaces both the time and the
 * callback, and DropTimer on an unknown name does nothing.
 */
using System.Collections.Generic;
using System;

public class TimerManager : ITimerManager
{
    /// <summary>
    /// Reference wrapper so Update can lower the time left in place while enumerating the
    /// dictionary; writing a new float back into the dictionary during that loop would throw.
    /// </summary>
    private class HackyFloat
    {
        // Hacking around C# value types.
        public float hackyFloat;
    }

    private Dictionary<string, Action<string>> _timerActions;
    private Dictionary<string, HackyFloat> _timerTimes;

    public TimerManager()
    {
        _timerActions = new Dictionary<string, Action<string>>();
        _timerTimes = new Dictionary<string, HackyFloat>();
    }

    public void Update(float deltaTime)
    {
        // Expired timers are removed before their callbacks run, so a callback can set the same
        // timer again; one that an earlier callback dropped is skipped.
        List<string> expiredTimers = new List<string>();
        foreach (var kvp in _timerTimes)
        {
            string timerHash = kvp.Key;
            var timeLeft = kvp.Value;
            timeLeft.hackyFloat -= deltaTime;
            // The test is strictly below zero, so a timer set to 0 fires on the first Update with
            // a positive delta, and one set to 1 needs more than 1 second in total.
            if (timeLeft.hackyFloat < 0)
            {
                expiredTimers.Add(timerHash);
            }
        }
        foreach (var timerHash in expiredTimers)
        {
            Action<string> timerAction;
            if (!_timerActions.TryGetValue(timerHash, out timerAction)) continue;
            _timerActions.Remove(timerHash);
            _timerTimes.Remove(timerHash);
            timerAction(timerHash);
        }
    }

    public void SetTimer(string timerHash, float timerTime, Action<string> timerFireCallback)
    {
        _timerActions[timerHash] = timerFireCallback;
        _timerTimes[timerHash] = new HackyFloat() { hackyFloat = timerTime };
    }

    public void DropTimer(string timerHash)
    {
        _timerActions.Remove(timerHash);
        _timerTimes.Remove(timerHash);
    }
}
