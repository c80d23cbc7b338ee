using System;
using System.Windows.Forms;

namespace JalnoNia
{
    public class Settings : Form
    {
        public Settings()
        {
        }

        public void Settings_Load(object sender, EventArgs e)
        {
        }
    }
}
