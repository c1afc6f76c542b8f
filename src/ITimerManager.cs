using System;

/// <summary>
/// Named one-shot timers, advanced by Update; the callback receives the timer's name.
/// </summary>
public interface ITimerManager
{
    void Update(float deltaTime);

    void SetTimer(string timerHash, float timerTime, Action<string> timerFireCallback);

    void DropTimer(string timerHash);
}
