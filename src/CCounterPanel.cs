/*
 * The panel shared by the counters and run-time meters (CValueCountReset, CValueTextTime,
 * CValueTextTimePortReset): a label with Text and the value, and at its right the reset image,
 * which resets the value when CanReset, or shows the LockedForm while Locked. On every
 * InDataChanged of the shared WhiteBoard (at least every ~360 ms, on the UI thread) the subclass
 * updates its value with the milliseconds since the last event, and the label is redrawn. Larm
 * shows an alarm screen once when the value passes its threshold, or once per interval passed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace JalnoNia
{
    public abstract class CCounterPanel : Panel
    {
        public bool Locked;
        public bool CanReset;
        public byte IndataID, IndataPort, TriggValue;
        protected WhiteBoard WB;
        private Label cLabel;
        private PictureBox cImg;
        private string cText = "";
        private string cImgStr = "";
        private int Senast = Environment.TickCount;
        /// <summary>Alarm steps shown since the last reset: -1 none, 0 the threshold, n also n intervals past it.</summary>
        private long LarmSteg = -1;

        public CCounterPanel()
        {
            WB = WhiteBoard.GetInstance();
            cLabel = new Label();
            cLabel.Dock = DockStyle.Fill;
            cLabel.TextAlign = ContentAlignment.MiddleLeft;
            cImg = new PictureBox();
            cImg.Dock = DockStyle.Right;
            cImg.SizeMode = PictureBoxSizeMode.CenterImage;
            cImg.Visible = false;
            cImg.MouseDown += new MouseEventHandler(Img_MouseDown);
            Controls.Add(cLabel);
            Controls.Add(cImg);
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                WB.COM.InDataChanged -= new EventInDataChanged(WB_InChanged);
            base.Dispose(disposing);
        }

        /// <summary>Updates the value for ms milliseconds passed since the last event.</summary>
        protected abstract void Uppdatera(int ms);
        /// <summary>Puts the value back to its start.</summary>
        protected abstract void Nollställ();
        /// <summary>The value as the label shows it.</summary>
        protected abstract string Värde();

        public override string Text
        {
            get { return cText; }
            set { cText = value; Visa(); }
        }

        public Font FontSettings
        {
            get { return cLabel.Font; }
            set { cLabel.Font = value; }
        }

        /// <summary>The reset image, a file beside the executable.</summary>
        public string ImgStr
        {
            get { return cImgStr; }
            set
            {
                try
                {
                    string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    if (WB.FileExists(dir + @"\" + value))
                    {
                        cImgStr = value;
                        cImg.Image = Helpers.LoadBitmap(dir + @"\" + value);
                        cImg.Width = cImg.Image.Width;
                        cImg.Visible = true;
                    }
                    else
                    {
                        MessageBox.Show("Can not find the image: " + value);
                    }
                }
                catch (Exception e)
                {
                    WB.NotifyAboutError(GetType().Name + ".ImgStr", e.Message);
                }
            }
        }

        /// <summary>Resets the value and re-arms the alarm.</summary>
        public void Reset()
        {
            LarmSteg = -1;
            Nollställ();
            Visa();
        }

        public void Img_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                WB.updateWatchdog();
                if (Locked)
                {
                    WB.lockedForm = new LockedForm();
                    WB.lockedForm.Show();
                    WB.lockedForm.BringToFront();
                }
                else if (CanReset)
                {
                    Reset();
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError(GetType().Name + ".Img_MouseDown", ex.Message);
            }
        }

        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                int nu = Environment.TickCount;
                Uppdatera(nu - Senast);
                Senast = nu;
                Visa();
            }
            catch (Exception e)
            {
                WB.NotifyAboutError(GetType().Name + ".WB_InChanged", e.Message);
            }
        }

        protected void Visa()
        {
            if (cLabel != null)
                cLabel.Text = cText + " " + Värde();
        }

        /// <summary>True while the input is at or above TriggValue.</summary>
        protected bool Kör()
        {
            return WB.getInData(IndataID, IndataPort) >= TriggValue;
        }

        /// <summary>
        /// förbi is how far the value has passed its threshold in its counting direction (negative
        /// before it). Shows screen sida at the threshold, and when återkommande again each
        /// intervall past it.
        /// </summary>
        protected void Larm(long förbi, long intervall, int sida, bool återkommande)
        {
            if (förbi < 0)
                return;
            long steg = (återkommande && intervall > 0) ? förbi / intervall : 0;
            if (steg > LarmSteg)
            {
                LarmSteg = steg;
                if (WB.P.getWindow(sida) != null)
                    WB.P.ShowWindow(sida);
            }
        }

        /// <summary>ticks moved ms up or down, not below 0.</summary>
        protected static long Tid(long ticks, int ms, bool upp)
        {
            return Math.Max(0, ticks + (upp ? ms : -ms) * TimeSpan.TicksPerMillisecond);
        }

        /// <summary>ticks as hours:minutes:seconds.</summary>
        protected static string Klocka(long ticks)
        {
            long s = ticks / TimeSpan.TicksPerSecond;
            return string.Format("{0}:{1:00}:{2:00}", s / 3600, s / 60 % 60, s % 60);
        }
    }
}
