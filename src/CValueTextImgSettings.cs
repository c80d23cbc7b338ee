using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CValueTextImgSettings : CValueTextImg
    {
        public string Text2 = "", Text4 = "", Text5 = "", Text6 = "", Text7 = "", Text8 = "";

        /// <summary>Takes the value that the controller's card holds for this setting (called on the UI thread).</summary>
        public void setCardValue(byte value) { }
    }
}
