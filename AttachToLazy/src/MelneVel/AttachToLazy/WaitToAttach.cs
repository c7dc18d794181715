/*
 * Semi-transparent, topmost, borderless overlay that counts down from the given timeout once per
 * timer tick and closes itself at zero. SafeClose lets another thread close it.
 */
using System;
using System.Windows.Forms;

namespace MelneVel.AttachToLazy
{
    public partial class WaitToAttach : Form
    {
        private int waitTimeout;

        public WaitToAttach(int waitTimeout)
        {
            InitializeComponent();
            this.waitTimeout = waitTimeout;
            this.lblWaitTimeout.Text = waitTimeout.ToString();
        }

        private void WaitToAttach_Load(object sender, EventArgs e)
        {

        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // With a timeout of 3, ticks show 2, 1 and 0, and the fourth tick closes the form; a
            // timeout of zero or less closes it on the first tick.
            if (waitTimeout <= 0)
                Close();
            else
            {
                waitTimeout--;
                this.lblWaitTimeout.Text = waitTimeout.ToString();
            }
        }

        public void SafeClose()
        {
            // Close must run on the form's UI thread, so a call from another thread is marshalled
            // there with a blocking Invoke.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(Close));
            }
            else
            {
                this.Close();
            }
        }
    }
}
