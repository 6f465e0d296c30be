/*
 * Converts a TimeSpan to seconds from its Hours, Minutes and Seconds parts, so 1:02:03 gives 3723.
 */
using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Helpers
{
    public static class TimeHelper
    {
        public static int GetSecondsFromTimeSpan(TimeSpan duration)
        {
            return duration.Seconds + duration.Minutes * 60 + duration.Hours * 3600;
        }
    }
}
