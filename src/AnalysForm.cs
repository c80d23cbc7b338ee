using System;
using System.Windows.Forms;

namespace JalnoNia
{
    public class AnalysForm : Form
    {
        public AnalysForm()
        {
        }
    }
}
