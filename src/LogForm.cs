/*
 * Shows a log text in a read-only box; the close button closes the form.
 */
using System;
using System.Windows.Forms;

namespace GAEBXmlChecker
{
    internal partial class LogForm : Form
    {
        public LogForm(string log)
        {
            InitializeComponent();
            this.rtb_Log.Text = log;
        }

        private void bt_Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
