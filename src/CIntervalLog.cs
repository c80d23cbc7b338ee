/*
 * A curve ("Kurvor") of one input: every Intervall ms a Forms timer samples the byte at IndataID
 * and IndataPort from WhiteBoard, keeps the last Antal samples and draws them from left to right
 * in ForeColor, scaled between BitMin (bottom edge) and BitMax (top edge); samples outside the
 * limits are drawn at the edge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CIntervalLog : Panel
    {
        private WhiteBoard WB;
        private Timer SampleTimer;
        private List<byte> Samples = new List<byte>();

        public byte IndataID;
        public byte IndataPort;
        public byte BitMin;
        public byte BitMax = 255;
        /// <summary>The number of samples shown across the panel.</summary>
        public int Antal = 100;

        public CIntervalLog()
        {
            WB = WhiteBoard.GetInstance();
            DoubleBuffered = true;
            BackColor = Color.White;
            ForeColor = Color.Blue;
            SampleTimer = new Timer();
            SampleTimer.Interval = 1000;
            SampleTimer.Tick += new EventHandler(SampleTimer_Tick);
            SampleTimer.Enabled = true;
        }

        /// <summary>The sample interval in ms.</summary>
        public int Intervall
        {
            get { return SampleTimer.Interval; }
            set { SampleTimer.Interval = Math.Max(value, 1); }
        }

        private void SampleTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Samples.Add(WB.getInData(IndataID, IndataPort));
                if (Samples.Count > Math.Max(Antal, 2))
                    Samples.RemoveRange(0, Samples.Count - Math.Max(Antal, 2));
                Invalidate();
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CIntervalLog.SampleTimer_Tick", ex.Message);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Samples.Count < 2 || BitMax == BitMin)
                return;
            PointF[] curve = new PointF[Samples.Count];
            for (int i = 0; i < Samples.Count; i++)
            {
                float p = Math.Min(Math.Max((float)(Samples[i] - BitMin) / (BitMax - BitMin), 0), 1);
                curve[i] = new PointF((float)i * (Width - 1) / (Math.Max(Antal, 2) - 1), (Height - 1) * (1 - p));
            }
            using (Pen pen = new Pen(ForeColor, 2))
                e.Graphics.DrawLines(pen, curve);
        }

        protected override void Dispose(bool disposing)
        {
            SampleTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
