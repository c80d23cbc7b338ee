using System;
using System.Windows.Forms;

namespace JalnoNia
{
    public class ControlPasswordForm : Form
    {
        public TextBox PasswordText = new TextBox();

        public ControlPasswordForm()
        {
        }
    }
}
