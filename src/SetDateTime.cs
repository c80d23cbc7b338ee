/*
 * The date and time dialog that a tap on a SetTime clock opens. It is made once, kept in
 * WB.SetTimeForm and shown again on later taps, so closing it only hides it. Each time it is
 * shown the pickers start from the current time; OK sets the handheld's clock through
 * SetLocalTime in coredll and hides the dialog, Cancel only hides it.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JalnoNia
{
    public class SetDateTime : Form
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            public short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
        }
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool SetLocalTime(ref SYSTEMTIME time);

        private WhiteBoard WB = WhiteBoard.GetInstance();
        public DateTimePicker Datum = new DateTimePicker();
        public DateTimePicker Tid = new DateTimePicker();
        public Button OK = new Button();
        public Button Avbryt = new Button();

        public SetDateTime()
        {
            Text = "Datum och tid";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 150);
            TopMost = true;
            Font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Regular);
            Datum.Format = DateTimePickerFormat.Short;
            Datum.SetBounds(10, 10, 280, 35);
            Tid.Format = DateTimePickerFormat.Time;
            Tid.ShowUpDown = true;
            Tid.SetBounds(10, 55, 280, 35);
            OK.Text = "OK";
            OK.SetBounds(10, 100, 135, 40);
            OK.Click += new EventHandler(OK_Click);
            Avbryt.Text = "Avbryt";
            Avbryt.SetBounds(155, 100, 135, 40);
            Avbryt.Click += new EventHandler(Avbryt_Click);
            Controls.AddRange(new Control[] { Datum, Tid, OK, Avbryt });
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
                Datum.Value = Tid.Value = DateTime.Now;
            base.OnVisibleChanged(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Kept for the next tap: a closed form could not be shown again.
            e.Cancel = true;
            Hide();
        }

        private void OK_Click(object sender, EventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                SYSTEMTIME t = new SYSTEMTIME();
                t.wYear = (short)Datum.Value.Year;
                t.wMonth = (short)Datum.Value.Month;
                t.wDay = (short)Datum.Value.Day;
                t.wDayOfWeek = (short)Datum.Value.DayOfWeek;
                t.wHour = (short)Tid.Value.Hour;
                t.wMinute = (short)Tid.Value.Minute;
                t.wSecond = (short)Tid.Value.Second;
                if (!SetLocalTime(ref t))
                    WB.NotifyAboutError("SetDateTime.OK_Click", "SetLocalTime: " + Marshal.GetLastWin32Error());
                Hide();
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("SetDateTime.OK_Click", ex.Message);
            }
        }

        private void Avbryt_Click(object sender, EventArgs e)
        {
            Hide();
        }
    }
}
