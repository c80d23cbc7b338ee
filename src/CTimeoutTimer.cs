/*
 * A one-shot timer for the implement sequences. Start(ms) arms it (again) for ms milliseconds from
 * now, Stop disarms it, and Timeout is raised once on the UI thread when the time has run out.
 * The constructor's argument is the resolution in milliseconds. isRunning is true from Start until
 * the timer fires or is stopped; it is cleared before Timeout is raised, so a handler may start
 * the timer again.
 */
using System;

namespace JalnoNia
{
    public class CTimeoutTimer
    {
        public delegate void TimeoutHandler(object sender, EventArgs e);
        public event TimeoutHandler Timeout;

        private System.Windows.Forms.Timer tick = new System.Windows.Forms.Timer();
        private int dueTick;
        private bool running;

        public CTimeoutTimer(int resolutionMs)
        {
            tick.Interval = Math.Max(resolutionMs, 1);
            tick.Tick += new EventHandler(tick_Tick);
        }

        public void Start(int ms)
        {
            dueTick = Environment.TickCount + ms;
            running = true;
            tick.Enabled = true;
        }

        public void Stop()
        {
            running = false;
            tick.Enabled = false;
        }

        public bool isRunning()
        {
            return running;
        }

        private void tick_Tick(object sender, EventArgs e)
        {
            if (!running || Environment.TickCount - dueTick < 0)
                return;
            Stop();
            if (Timeout != null)
                Timeout(this, EventArgs.Empty);
        }
    }
}
