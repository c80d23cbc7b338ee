/*
 * A run-time meter like CValueTextTime without the alarm screen: it starts (and resets) at
 * StartTidMinuter:StartTidSekunder, is reset by the reset image (when CanReset) and while the input
 * ResetID/ResetPort equals ResetValue (ResetID 0: no bus reset), and sends its time to
 * ClockOutID/ClockOutPort in seconds or minutes as TidsenhetUt says, at most 255.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueTextTimePortReset : CCounterPanel
    {
        public bool IncCount;
        public byte ClockOutID, ClockOutPort, ResetID, ResetPort, ResetValue, StartTidMinuter, StartTidSekunder;
        public E_Tidienhet TidsenhetUt;
        public long TotalTidTicks;

        public CValueTextTimePortReset(bool flag) { }

        protected override void Uppdatera(int ms)
        {
            if (ResetID > 0 && WB.getInData(ResetID, ResetPort) == ResetValue)
                Reset();
            else if (Kör())
                TotalTidTicks = Tid(TotalTidTicks, ms, IncCount);
            long s = TotalTidTicks / TimeSpan.TicksPerSecond;
            WB.SetDataToSend(ClockOutID, ClockOutPort, (byte)Math.Min(255, TidsenhetUt == E_Tidienhet.E_SEKUNDER ? s : s / 60));
        }

        protected override void Nollställ() { TotalTidTicks = (StartTidMinuter * 60L + StartTidSekunder) * TimeSpan.TicksPerSecond; }

        protected override string Värde() { return Klocka(TotalTidTicks); }
    }
}
