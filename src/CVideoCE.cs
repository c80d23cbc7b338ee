using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CVideoCE : Panel
    {
        public string name = "";

        public void Start() { }
        public void Stop() { }
    }
}
