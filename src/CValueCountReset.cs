/*
 * A pulse counter: each rising edge of its input to TriggValue or above adds Step to Antal, shown
 * after Text. The reset image (when CanReset) puts Antal back to ResetValue. When Antal reaches
 * TriggvalueLarmSida the screen Larmsida is shown, once, or when ReuccuringLarm again each
 * LarmIntervall counts after it. Antal is kept across a restart by Project.SaveComponentValues.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueCountReset : CCounterPanel
    {
        public long Antal;
        public long ResetValue;
        public bool ReuccuringLarm;
        public int LarmIntervall, Larmsida = -1, TriggvalueLarmSida;
        public uint Step;
        /// <summary>
        /// Latched after a count, so the input must fall below TriggValue before it counts again;
        /// latched from the start, so an input held over a restart does not count.
        /// </summary>
        private bool WaitForNull = true;

        public CValueCountReset(bool flag) { }

        protected override void Uppdatera(int ms)
        {
            if (!Kör())
            {
                WaitForNull = false;
            }
            else if (!WaitForNull)
            {
                WaitForNull = true;
                Antal += Step;
            }
            if (TriggvalueLarmSida > 0)
                Larm(Antal - TriggvalueLarmSida, LarmIntervall, Larmsida, ReuccuringLarm);
        }

        protected override void Nollställ() { Antal = ResetValue; }

        protected override string Värde() { return Antal.ToString(); }
    }
}
