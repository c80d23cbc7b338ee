/*
 * Shown when a locked control is touched (the key lock, Project.Locked): it says that the panel is
 * locked and offers to unlock it, which sets WB.P.Locked = false. It closes itself after that, or
 * after a few seconds; a new one replaces the one before.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class LockedForm : Form
    {
        private static LockedForm current;
        private WhiteBoard WB;
        public Button UnlockButton = new Button();
        private System.Windows.Forms.Timer CloseTimer = new System.Windows.Forms.Timer();

        public LockedForm()
        {
            WB = WhiteBoard.GetInstance();
            if (current != null && !current.IsDisposed)
                current.Close();
            current = this;
            Text = "Låst";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ClientSize = new Size(320, 140);
            Font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Regular);
            Label text = new Label();
            text.SetBounds(10, 10, 300, 50);
            text.Text = "Panelen är låst.";
            text.TextAlign = ContentAlignment.MiddleCenter;
            UnlockButton.SetBounds(60, 70, 200, 60);
            UnlockButton.Text = "Lås upp";
            UnlockButton.Click += new EventHandler(UnlockButton_Click);
            Controls.AddRange(new Control[] { text, UnlockButton });
            CloseTimer.Interval = 5000;
            CloseTimer.Tick += delegate { Close(); };
            CloseTimer.Enabled = true;
            FormClosed += delegate { CloseTimer.Dispose(); };
        }

        private void UnlockButton_Click(object sender, EventArgs e)
        {
            try
            {
                WB.P.Locked = false;
                Close();
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("LockedForm.UnlockButton_Click", ex.Message);
            }
        }
    }
}
