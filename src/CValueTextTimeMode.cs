using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueTextTimeMode : Panel
    {
        public bool Locked;
        public byte NedtrycktID, NedtrycktPort;
        public int BitValue1, BitValue2, Value1, Value2, Step;
        public bool NightMode;
        public string Text1 = "", Text3 = "", Text4 = "", Text6 = "";
        public string LeftImageStr1 = "", LeftImageStr2 = "", RightImageStr1 = "", RightImageStr2 = "";
        public Font FontSettings;

        /// <summary>Lets go of a held ± when another screen is shown.</summary>
        public void releaseAllControlOnLeave() { }
    }
}
