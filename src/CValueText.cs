using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueText : Panel
    {
        public byte IndataID, IndataPort;
        public int BitMin, BitMax, ValueMin, ValueMax, MeanValueOf, ProhibitUpdateMs;
        public string Text1 = "", Text3 = "";
        public Font FontSettings;
    }
}
