using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CVictronButtons : PictureBox
    {
        public bool Locked;
        public E_VictronState ButtonType;
        public string Img = "", Img2 = "", SoundFile = "";
    }
}
