using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CBacklightButton : PictureBox
    {
        public bool Locked;
        public string Img = "", SoundFile = "";
        public int BacklightPercent;
    }
}
