using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CVideoCE : Panel
    {
        public string name = "";
    }
}
