using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CVictronLed : PictureBox
    {
        public E_LedType LedType;
        public string Img = "", Img2 = "";
    }
}
