/*
 * The form that says that the link to the machine is lost. The main form shows it on Com's
 * TimeOut, while it restarts the link, and hides it when the link is Online again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class TimeOutForm : Form
    {
        public TimeOutForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            SetBounds(150, 160, 500, 160);
            BackColor = Color.Yellow;
            TopMost = true;
            Label text = new Label();
            text.Dock = DockStyle.Fill;
            text.TextAlign = ContentAlignment.MiddleCenter;
            text.Font = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold);
            text.Text = "Förbindelsen med maskinen är bruten.\nFörsöker igen...";
            Controls.Add(text);
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }
    }
}
