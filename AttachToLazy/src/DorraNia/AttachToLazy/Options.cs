/*
 * Builds a fixed-size dialog with a text box and a number box, fills them from the constructor's
 * arguments, and exposes the edited values through two read-only properties after it closes.
 */
using System.Windows.Forms;

namespace DorraNia.AttachToLazy
{
    /// <summary>
    /// Options dialog: edits the process name and the wait timeout in seconds. OK closes it with
    /// DialogResult.OK and Cancel with DialogResult.Cancel; the caller saves the values on OK.
    /// </summary>
    public class Options : Form
    {
        private System.Windows.Forms.Label lblProcessName;
        private System.Windows.Forms.TextBox txtProcessName;
        private System.Windows.Forms.Label lblWaitTimeout;
        private System.Windows.Forms.NumericUpDown numWaitTimeout;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        public Options(string processName, int waitTimeout)
        {
            InitializeComponent();
            txtProcessName.Text = processName;
            // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, and
            // here Minimum stays at its default 0, so a negative waitTimeout throws.
            numWaitTimeout.Value = waitTimeout;
        }

        public string ProcessName
        {
            get { return txtProcessName.Text; }
        }

        public int WaitTimeout
        {
            get { return (int)numWaitTimeout.Value; }
        }

        private void InitializeComponent()
        {
            this.lblProcessName = new System.Windows.Forms.Label();
            this.txtProcessName = new System.Windows.Forms.TextBox();
            this.lblWaitTimeout = new System.Windows.Forms.Label();
            this.numWaitTimeout = new System.Windows.Forms.NumericUpDown();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numWaitTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // lblProcessName
            // 
            this.lblProcessName.AutoSize = true;
            this.lblProcessName.Location = new System.Drawing.Point(12, 15);
            this.lblProcessName.Name = "lblProcessName";
            this.lblProcessName.Text = "Process name";
            // 
            // txtProcessName
            // 
            this.txtProcessName.Location = new System.Drawing.Point(130, 12);
            this.txtProcessName.Name = "txtProcessName";
            this.txtProcessName.Size = new System.Drawing.Size(150, 20);
            this.txtProcessName.TabIndex = 0;
            // 
            // lblWaitTimeout
            // 
            this.lblWaitTimeout.AutoSize = true;
            this.lblWaitTimeout.Location = new System.Drawing.Point(12, 41);
            this.lblWaitTimeout.Name = "lblWaitTimeout";
            this.lblWaitTimeout.Text = "Wait timeout (s)";
            // 
            // numWaitTimeout
            // 
            this.numWaitTimeout.Location = new System.Drawing.Point(130, 38);
            this.numWaitTimeout.Maximum = int.MaxValue;
            this.numWaitTimeout.Name = "numWaitTimeout";
            this.numWaitTimeout.Size = new System.Drawing.Size(150, 20);
            this.numWaitTimeout.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(124, 70);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(205, 70);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // Options
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(292, 105);
            this.Controls.Add(this.lblProcessName);
            this.Controls.Add(this.txtProcessName);
            this.Controls.Add(this.lblWaitTimeout);
            this.Controls.Add(this.numWaitTimeout);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Options";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Options";
            ((System.ComponentModel.ISupportInitialize)(this.numWaitTimeout)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
