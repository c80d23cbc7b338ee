using System;
using System.Windows.Forms;

namespace JalnoNia
{
    public class LockedForm : Form
    {
        public LockedForm()
        {
        }
    }
}
