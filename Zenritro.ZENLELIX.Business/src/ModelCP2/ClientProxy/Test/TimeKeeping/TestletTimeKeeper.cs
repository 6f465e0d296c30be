/*
 * Tracks a time limit equal to the summed durations of the testlets the test has used so far,
 * while taking elapsed time from a wrapped ITimeKeeper. The duration is set in the constructor and
 * recomputed whenever ConnectToTargetTestlet is called. Progress is reported on a fixed scale from
 * 0 to MAXIMUM_TIME.
 */
using System;



using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Helpers;



namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.TimeKeeping

{
    class TestletTimeKeeper : ITimeKeeper

    {

        private const int MAXIMUM_TIME = 1000000;



        TimeSpan duration;



        ITimeKeeper tk;



        Testlet testlet;



        public TestletTimeKeeper(ITestProxy test, ITimeKeeper timeKeeper)

        {

            this.tk = timeKeeper;

            InitializeDuration(test);

        }



        public int ProgressCurrentTime

        {

            get 

            {
                // Scales elapsed seconds to the progress range: with a 500 s duration coef is
                // 2000, so 125 s elapsed gives 250000.
                double coef = MAXIMUM_TIME / TimeHelper.GetSecondsFromTimeSpan(duration);

                return (int)Math.Floor(coef * TimeHelper.GetSecondsFromTimeSpan(tk.ElapsedTime));
            }

        }



        public int ProgressMaximumTime

        {

            get { return MAXIMUM_TIME; }

        }



        public int ProgressMinimumTime

        {

            get { return 0; }

        }



        public TimeSpan ElapsedTime

        {

            get { return tk.ElapsedTime; }

        }



        public TimeSpan Duration

        {

            get { return duration; }

        }



        #region ITimeKeeper Members



        public bool TimeIsUp()

        {

            try

            {

                // A zero duration means no limit, so the time is never up.
                if (duration.Equals(System.TimeSpan.Zero))

                    return false;



                StopStopwatch();



                TimeSpan durationMinusElapsed = duration - ElapsedTime;



                // Only a strictly negative remainder counts: with a 600 s duration and exactly 600
                // s elapsed, the time is not yet up.
                return durationMinusElapsed.TotalSeconds < 0;

            }

            finally

            {

                // Runs on every path, including the early return for a zero duration.
                StartStopwatch();

            }

        }



        public void StartStopwatch()

        {

        }



        public void StopStopwatch()

        {

        }



        public void ResetStopwatch()

        {

        }



        #endregion



        /// <summary>
        /// Follows the testlet that was opened last: the duration grows by the testlets used so far.
        /// </summary>
        public void ConnectToTargetTestlet(ITestProxy test)
        {
            testlet = test.CurrentTestLet;
            InitializeDuration(test);
        }



        public void InitializeDuration(ITestProxy test)

        {

            TimeSpan testDuration = TimeSpan.Zero;

            // With no used testlets the sum stays zero, which TimeIsUp treats as unlimited.
            foreach (Testlet testlet in test.GetUsedTestLets())

            {

                testDuration += testlet.Duration;

            }

            duration = testDuration;

        }

    }

}
