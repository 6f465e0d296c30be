/*
 * Time keeper for a whole test that reads the test's Duration and forwards start, stop and reset
 * to the test's Elapsed object. It also maps elapsed time onto a fixed progress range from 0 to
 * 1000000 for a progress display. TimeIsUp compares the remaining time with zero.
 */
using System;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Helpers;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.TimeKeeping
{
    public class TestTimeKeeper : ITimeKeeper
    {
        /// <summary>
        /// This fixed scale is the progress maximum, so progress has the same resolution whatever
        /// the test's duration.
        /// </summary>
        private const int _progressMaximumTime = 1000000;

        private Zenritro.ZENLELIX.Business.ModelCP2.Test _tt;

        public TestTimeKeeper(Zenritro.ZENLELIX.Business.ModelCP2.Test timetrackedTest)
        {
            this._tt = timetrackedTest;
        }

        #region ITimeKeeper Members
        public int ProgressCurrentTime
        {
            get
            {
                // Each second gets an equal share of the scale. If the helper yields 600 for
                // Duration and 150 for elapsed, the unit is about 1666.67 and the result is
                // 250000. The result is not capped, so it passes the maximum once elapsed time
                // goes beyond Duration.
                double unitSeconds = 1000000.0 / TimeHelper.GetSecondsFromTimeSpan(this._tt.Duration);
                return (int)Math.Floor(unitSeconds * TimeHelper.GetSecondsFromTimeSpan(_tt.Elapsed.Elapsed));
            }
        }

        public int ProgressMaximumTime
        {
            get { return _progressMaximumTime; }
        }

        public int ProgressMinimumTime
        {
            get { return 0; }
        }

        public TimeSpan ElapsedTime
        {
            get { return this._tt.Elapsed.Elapsed; }
        }

        public TimeSpan Duration
        {
            get { return this._tt.Duration; }
        }

        public bool TimeIsUp()
        {
            // The result is true only when elapsed time strictly exceeds Duration. At exactly
            // equal times it is still false.
            if ((this._tt.Duration - this._tt.Elapsed.Elapsed).TotalSeconds < 0)
            {
                return true;
            }

            return false;
        }

        public void StartStopwatch()
        {
            this._tt.Elapsed.Start();
        }

        public void StopStopwatch()
        {
            this._tt.Elapsed.Stop();
        }

        public void ResetStopwatch()
        {
            this._tt.Elapsed.Reset();
        }

        #endregion
    }
}
