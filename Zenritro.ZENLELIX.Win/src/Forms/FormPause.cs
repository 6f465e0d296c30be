/*
 * Counts down a pause during a test: construction stops the proxy's time keeping and starts a
 * one-second timer, each tick takes one second off the remaining pause and shows it, and at zero
 * or below time keeping restarts and the form closes.
 */
using System;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test;


namespace Zenritro.ZENLELIX.Win.Forms
{
    //Pause during test dialog
    public partial class FormPause : BaseForm
    {
        private ITestProxy TestProxy;
        private TimeSpan Pause;
        private static readonly TimeSpan ONE_S = new TimeSpan(0, 0, 1);


        //Constructor
        public FormPause(ITestProxy testProxy, TimeSpan pause)
        {
            InitializeComponent();

            TestProxy = testProxy;
            Pause = pause;
            lblLeft.Text = TimeToString(Pause); 
            lblCount.Text = TimeToString(Pause);
            timer1.Tick += new EventHandler(timer1_Tick);
            Pause_startClick();
        }


        //Pause test. Stop time counter, start countdown
        private void Pause_startClick()
        {
            TestProxy.TimeKeeping.StopTimeKeeping();    //stop time keeping
            timer1.Start();
        }


        //time resumed
        private void Pause_resumeClick()
        {
            TestProxy.TimeKeeping.StartTimeKeeping();
            timer1.Stop();
            CloseForm();
        }


        //converting time to string representation
        private string TimeToString(TimeSpan ts)
        {
            // The second format section drops the minus sign on negative parts, and days are not
            // shown; for example, 1 min 5 s gives "0 : 01 : 05".
            return String.Format("{0:0; 0} : {1:00; 0} : {2:00; 0}", ts.Hours, ts.Minutes, ts.Seconds );
        }

        
        //Timer tick function. Count down time
        private void timer1_Tick(object sender, EventArgs e)
        {
            // A starting pause of zero or less still waits one tick before the test resumes,
            // because the check below uses <= 0.
            Pause = Pause.Subtract(ONE_S);
            lblCount.Text = TimeToString(Pause);

            //time over. Resume test
            if (Pause.TotalSeconds <= 0)
            {
                Pause_resumeClick();
            }
        }
    }
}
