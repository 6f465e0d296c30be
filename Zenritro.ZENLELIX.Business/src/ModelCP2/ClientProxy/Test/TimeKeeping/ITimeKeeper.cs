/*
 * Keeps time for one scope with a stopwatch: elapsed time against a duration, integer progress
 * values for the current, minimum and maximum time, and a time-is-up check.
 */
using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.TimeKeeping
{
    public interface ITimeKeeper
    {
        int ProgressCurrentTime { get; }
        int ProgressMaximumTime { get; }
        int ProgressMinimumTime { get; }

        TimeSpan ElapsedTime { get; }
        TimeSpan Duration { get; }

        void StartStopwatch();
        void StopStopwatch();
        void ResetStopwatch();

        bool TimeIsUp();
    }
}
