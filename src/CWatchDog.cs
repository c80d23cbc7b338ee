/*
 * Watches the link: the GUI and the input path stamp that they are alive. While started, a timer
 * thread checks every 500 ms; when no input has come for Com.LongTimeout seconds it raises
 * COM.OnTimeOut once on the UI thread, and again only after new input. The GUI's stamps are kept
 * in Com.WriteAliveToFile's log, at most one a minute.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CWatchDog
    {
        private WhiteBoard WB;
        private volatile int lastIndata;
        private int lastAliveLog;
        private bool loggat;
        private volatile bool larmat;
        /// <summary>The current watch; stopWatchDog clears it, so a queued report of an earlier one is dropped.</summary>
        private volatile object vakt;
        private System.Threading.Timer timer;

        public CWatchDog(WhiteBoard wb)
        {
            WB = wb;
        }

        public void GUI_IS_ALIVE()
        {
            if (Thread.CurrentThread.Name == "Main" && (!loggat || Environment.TickCount - lastAliveLog > 60000))
            {
                loggat = true;
                lastAliveLog = Environment.TickCount;
                WB.COM.WriteAliveToFile("GUI_IS_ALIVE", "");
            }
        }

        public void Indata_IS_ALIVE()
        {
            lastIndata = Environment.TickCount;
            larmat = false;
        }

        public void startWatchDog()
        {
            vakt = new object();
            larmat = false;
            if (timer == null)
                timer = new System.Threading.Timer(Check, null, 500, 500);
        }

        public void stopWatchDog()
        {
            vakt = null;
        }

        private void Check(object state)
        {
            object v = vakt;
            if (v == null || larmat || Environment.TickCount - lastIndata <= WB.COM.LongTimeout * 1000)
                return;
            larmat = ComFunc.Raise(WB, () => vakt == v, () =>
            {
                WB.SaveConnectionStatusToFile("WatchDog: no indata");
                WB.COM.OnTimeOut(EventArgs.Empty);
            });
        }
    }
}
