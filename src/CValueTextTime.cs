using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueTextTime : Panel
    {
        public bool Locked;
        public bool CanReset, ReuccuringLarm, IncCount;
        public string ImgStr = "";
        public byte IndataID, IndataPort, TriggValue;
        public int LarmIntervall, Larmsida = -1, StartTid, TriggvalueTimmar, TriggvalueMinuter, TriggvalueSekunder;
        public long TotalTidTicks;
        public Font FontSettings;
        public CValueTextTime(bool flag) { }
    }
}
