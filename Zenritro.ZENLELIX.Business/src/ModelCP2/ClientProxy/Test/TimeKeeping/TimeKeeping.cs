/*
 * Time keeping for a running test that combines one keeper for the whole test, one for the testlet
 * and one for the current task. A one-second Windows Forms timer raises TimerTick so a view can
 * refresh. The proxy's TestletOpened and TaskChanged events create or reconnect the testlet and
 * task keepers. The test keeper exists from construction, but the task keeper exists only after
 * the first TaskChanged, so StartTimeKeeping and StopTimeKeeping need that event to have been
 * raised.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Helpers;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.TimeKeeping
{
    public class TimeKeeping : ITimeKeeping
    {
        private EventHandler _timerTick;
        /// <summary>
        /// A Windows Forms timer raises Tick through the message loop of the thread that owns it,
        /// so subscribers run on that UI thread.
        /// </summary>
        private System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
        private ITimeKeeper _testTrackedTestTimeKeeper;
        private ITimeKeeper _testTrackedTestletTimeKeeper;
        private ITimeKeeper _testTrackedTestTaskTimeKeeper;
        private ITestProxy _testProxy;

        public TimeKeeping(ITestProxy proxy)
        {
            this._testProxy = proxy;
            this._testTrackedTestTimeKeeper = new TestTimeKeeper(proxy.Test);

            // timetracker
            _timer.Interval = 1000;
            _timer.Tick += new EventHandler(OnTimerTick);

            // Until these events fire, CurrentTestletTimeKeeper and CurrentTestTaskTimeKeeper
            // return null.
            proxy.TestletOpened += new EventHandler<TestletEventArgs>(OnTestProxyTestletOpened);
            proxy.TaskChanged += new EventHandler(OnTestProxyTaskChanged);
        }

        private void OnTestProxyTestletOpened(object sender, TestletEventArgs e)
        {
            if (this._testTrackedTestletTimeKeeper != null)
                this._testTrackedTestTimeKeeper.StopStopwatch();

            // The testlet keeper is created only once, on the first testlet. Later testlets reuse
            // it by reconnecting it to the proxy, and the test stopwatch is started again
            // afterwards.
            if (this._testTrackedTestletTimeKeeper == null)
                this._testTrackedTestletTimeKeeper = new TestletTimeKeeper(this._testProxy, this._testTrackedTestTimeKeeper);

            (this._testTrackedTestletTimeKeeper as TestletTimeKeeper).ConnectToTargetTestlet(this._testProxy);
            this._testTrackedTestTimeKeeper.StartStopwatch();
        }


        /// <summary>
        /// Each new task gets a fresh keeper. The previous keeper is stopped first so its task
        /// stops gathering time once it is left.
        /// </summary>
        private void OnTestProxyTaskChanged(object sender, EventArgs e)
        {
            if (this._testTrackedTestTaskTimeKeeper != null)
                this._testTrackedTestTaskTimeKeeper.StopStopwatch();

            this._testTrackedTestTaskTimeKeeper = new TestTaskTimeKeeper(this._testProxy.CurrentTestTask);
            this._testTrackedTestTaskTimeKeeper.StartStopwatch();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Subscribers receive null as the event arguments, not EventArgs.Empty.
            if (this._timerTick != null)
                this._timerTick(this, null);
        }

        #region ITimeKeeping Members

        public void StartTimeKeeping()
        {
            // The one-second ticks start first, then the test stopwatch and then the task
            // stopwatch. The testlet keeper is neither started nor stopped here.
            this._timer.Start();
            this.CurrentTestTimeKeeper.StartStopwatch();
            this.CurrentTestTaskTimeKeeper.StartStopwatch();
        }

        public event EventHandler TimerTick
        {
            // Handlers are kept in one combined delegate. Removing a handler that was never added
            // leaves the delegate unchanged.
            add { this._timerTick = (EventHandler)System.Delegate.Combine(this._timerTick, value); }
            remove { this._timerTick = (EventHandler)System.Delegate.Remove(this._timerTick, value); }
        }

        public void StopTimeKeeping()
        {
            this._timer.Stop();
            this.CurrentTestTimeKeeper.StopStopwatch();
            this.CurrentTestTaskTimeKeeper.StopStopwatch();
        }

        public ITimeKeeper CurrentTestTimeKeeper
        {
            get { return _testTrackedTestTimeKeeper; }
        }

        public ITimeKeeper CurrentTestletTimeKeeper
        {
            get { return _testTrackedTestletTimeKeeper; }
        }

        public ITimeKeeper CurrentTestTaskTimeKeeper
        {
            get { return _testTrackedTestTaskTimeKeeper; }
        }
        #endregion
    }
}
