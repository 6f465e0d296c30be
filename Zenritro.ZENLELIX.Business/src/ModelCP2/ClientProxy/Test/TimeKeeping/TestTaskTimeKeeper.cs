/*
 * Measures time worked on a TestTask with a Stopwatch and adds each measured span to the task's
 * Spent total.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.TimeKeeping {
    using System;
    using System.Diagnostics;

    internal class TestTaskTimeKeeper : ITimeKeeper {
        private Stopwatch _stopwatch = new Stopwatch();
        private TestTask _testTask;

        public TestTaskTimeKeeper(TestTask testTask) {
            _testTask = testTask;
        }

        public int ProgressCurrentTime {
            get { throw new NotImplementedException(); }
        }
        public int ProgressMaximumTime {
            get { throw new NotImplementedException(); }
        }
        public int ProgressMinimumTime {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Includes a span still running; after StopStopwatch it reads zero, because that method
        /// resets.
        /// </summary>
        public TimeSpan ElapsedTime {
            get { return _stopwatch.Elapsed; }
        }
        public TimeSpan Duration {
            get { throw new NotImplementedException(); }
        }

        public void StartStopwatch() {
            _stopwatch.Start();
        }
        /// <summary>
        /// Spent is updated before Reset, since resetting first would add zero; for example, runs
        /// of 3 s and then 2 s add 5 s to Spent.
        /// </summary>
        public void StopStopwatch() {
            _stopwatch.Stop();
            _testTask.Spent += _stopwatch.Elapsed;
            _stopwatch.Reset();
        }
        /// <summary>
        /// Drops the current span without adding it to Spent.
        /// </summary>
        public void ResetStopwatch() {
            _stopwatch.Reset();
        }

        public bool TimeIsUp() {
            throw new NotImplementedException();
        }
    }
}
