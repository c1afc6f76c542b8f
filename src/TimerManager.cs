using System.Collections.Generic;
using System;

public class TimerManager : ITimerManager
{
    /// <summary>
    /// A reference box, so the remaining time can be decremented during dictionary enumeration
    /// without writing the dictionary.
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
        List<string> toRemove_ = new List<string>();
        foreach (var kvp in _timerTimes)
        {
            string hashCode_ = kvp.Key;
            var hackyFloat_ = kvp.Value;
            hackyFloat_.hackyFloat -= deltaTime;
            // A timer fires on the first update where its remaining time drops below zero, not
            // when it reaches exactly zero.
            if (hackyFloat_.hackyFloat < 0)
            {
                toRemove_.Add(hashCode_);
            }
        }
        foreach (var hashCode_ in toRemove_)
        {
            Action<string> action_;
            if (!_timerActions.TryGetValue(hashCode_, out action_)) continue;
            _timerActions.Remove(hashCode_);
            _timerTimes.Remove(hashCode_);
            action_(hashCode_);
        }
    }

    /// <summary>
    /// Setting an existing name replaces both its callback and its remaining time.
    /// </summary>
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
