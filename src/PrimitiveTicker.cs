/*
 * Counts a time span down and reports it through Ticked as a formatted string, e.g. 85 seconds as
 * "01:25". SetTicking reports the start value at once. Update, called each frame, reports again
 * whenever the whole second changes and sends one last message before stopping at zero or below.
 * Only minutes and seconds are shown, so 3725 seconds reads "02:05".
 */
using System;
using UnityEngine;

/// <summary>
/// Something changes in range of time, string would be formatted as following: 01:25
/// </summary>
public class PrimitiveTicker
{
    public bool IsRunning;
    public Action<string> Ticked = delegate{};

    private TimeSpan _previousTimeSpan;
    private float _timeLeft;

    public PrimitiveTicker()
    {
        StopTicking();
    }

    public void SetTicking(float timeleft)
    {
        ForceTick(timeleft);
        _timeLeft = timeleft;
        IsRunning = true;
    }

    protected virtual string FormatTickMessage(TimeSpan currentTimeSpan)
    {
        return string.Format("{0:00}:{1:00}", currentTimeSpan.Minutes, currentTimeSpan.Seconds);
    }

    private void ForceTick(float timeleft)
    {
        TimeSpan timeSpan = TimeSpan.FromSeconds(timeleft);
        string message = FormatTickMessage(timeSpan);
        Ticked(message);
    }

    public void StopTicking()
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
            TimeSpan currentTimeSpan = TimeSpan.FromSeconds(_timeLeft);
            // Example: SetTicking(85) sends "01:25"; the first Update leaves about 84.98, the
            // whole-second part changes to 84, and "01:24" is sent.
            if ((int)currentTimeSpan.TotalSeconds != (int)_previousTimeSpan.TotalSeconds)
            {
                _previousTimeSpan = currentTimeSpan;
                ForceTick(_timeLeft);
            }
        }
        else
        {
            ForceTick(_timeLeft);
            IsRunning = false;
        }
    }
}
