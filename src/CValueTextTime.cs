/*
 * A run-time meter: while its input is at TriggValue or above, the running time is added to
 * TotalTidTicks (TimeSpan ticks), or taken from it down to 0 when IncCount is false, and shown
 * after Text as hours:minutes:seconds. The reset image (when CanReset) puts it back to StartTid
 * seconds. At TriggvalueTimmar:TriggvalueMinuter:TriggvalueSekunder the screen Larmsida is shown,
 * once, or when ReuccuringLarm again each LarmIntervall minutes after it. TotalTidTicks is kept
 * across a restart by Project.SaveComponentValues.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueTextTime : CCounterPanel
    {
        public bool ReuccuringLarm, IncCount;
        public int LarmIntervall, Larmsida = -1, StartTid, TriggvalueTimmar, TriggvalueMinuter, TriggvalueSekunder;
        public long TotalTidTicks;

        public CValueTextTime(bool flag) { }

        protected override void Uppdatera(int ms)
        {
            if (Kör())
                TotalTidTicks = Tid(TotalTidTicks, ms, IncCount);
            long trigg = TriggvalueTimmar * 3600L + TriggvalueMinuter * 60L + TriggvalueSekunder;
            long s = TotalTidTicks / TimeSpan.TicksPerSecond;
            if (trigg > 0)
                Larm(IncCount ? s - trigg : trigg - s, LarmIntervall * 60L, Larmsida, ReuccuringLarm);
        }

        protected override void Nollställ() { TotalTidTicks = StartTid * TimeSpan.TicksPerSecond; }

        protected override string Värde() { return Klocka(TotalTidTicks); }
    }
}
