using System;
using System.Windows.Forms;

namespace JalnoNia
{
    public class SetDateTime : Form
    {
        public SetDateTime()
        {
        }
    }
}
