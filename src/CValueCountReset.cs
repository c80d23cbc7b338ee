using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueCountReset : Panel
    {
        public bool Locked;
        public long Antal;
        public long ResetValue;
        public bool CanReset, ReuccuringLarm;
        public string ImgStr = "";
        public byte IndataID, IndataPort, TriggValue;
        public int LarmIntervall, Larmsida = -1, TriggvalueLarmSida;
        public uint Step;
        public Font FontSettings;
        public CValueCountReset(bool flag) { }
    }
}
