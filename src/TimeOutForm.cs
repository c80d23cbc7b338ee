using System;
using System.Windows.Forms;

namespace JalnoNia
{
    public class TimeOutForm : Form
    {
        public TimeOutForm()
        {
        }
    }
}
