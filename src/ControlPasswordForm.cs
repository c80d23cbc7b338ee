/*
 * Asks for a screen's password before B_LINK shows a screen that has usePassword. The caller shows
 * it with ShowDialog and compares PasswordText.Text with the screen's Password on OK; Cancel (or
 * closing) leaves the screen shown as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class ControlPasswordForm : Form
    {
        public TextBox PasswordText = new TextBox();
        public Button OK = new Button();
        public Button Cancel = new Button();

        public ControlPasswordForm()
        {
            Text = "Lösenord";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 120);
            Font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Regular);
            PasswordText.SetBounds(10, 10, 280, 40);
            PasswordText.PasswordChar = '*';
            OK.SetBounds(10, 60, 135, 50);
            OK.Text = "OK";
            OK.DialogResult = DialogResult.OK;
            Cancel.SetBounds(155, 60, 135, 50);
            Cancel.Text = "Avbryt";
            Cancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { PasswordText, OK, Cancel });
            AcceptButton = OK;
            CancelButton = Cancel;
        }
    }
}
