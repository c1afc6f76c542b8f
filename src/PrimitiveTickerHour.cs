/*
 * Same countdown with hours added, so 3725 seconds reads "01:02:05".
 */
using System;

public class PrimitiveTickerHour : PrimitiveTicker
{
    protected override string FormatTickMessage(TimeSpan currentTimeSpan)
    {
        return string.Format("{0:00}:{1:00}:{2:00}", currentTimeSpan.Hours, currentTimeSpan.Minutes, currentTimeSpan.Seconds);
    }
}
