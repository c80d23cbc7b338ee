using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueTextTimePortReset : Panel
    {
        public bool Locked;
        public bool CanReset, IncCount;
        public string ImgStr = "";
        public byte IndataID, IndataPort, TriggValue, ClockOutID, ClockOutPort, ResetID, ResetPort, ResetValue, StartTidMinuter, StartTidSekunder;
        public E_Tidienhet TidsenhetUt;
        public long TotalTidTicks;
        public Font FontSettings;
        public CValueTextTimePortReset(bool flag) { }
    }
}
