/*
 * The settings window of B_SETTINGS: the nine link and panel settings that Project.LoadIni reads
 * from Ini.xml, and the display's rotation. Settings_Load fills the fields from the live values on
 * every press; OK applies them to WB.COM and WB, saves them with P.SaveIniToXML and restarts the
 * link with them. It is made once and reused, so closing it only hides it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    /// <summary>
    /// Builds a fixed form of ten labelled rows stacked by rad, with val filling the enum
    /// dropdowns, plus OK and Cancel buttons under the rows. Settings_Load is public and is not
    /// hooked to any event here, so its caller decides when the fields are refreshed from WB.COM
    /// and WB. OK_Click reads every field, writes the values into WB.COM and WB, saves them,
    /// restarts the link and hides the form. Only after that does it apply the chosen rotation.
    /// </summary>
    public class Settings : Form
    {
        private WhiteBoard WB;
        /// <summary>
        /// Top edge of the next row. rad adds 40 per call, so the ten rows start at 10, 50, 90 and
        /// so on, up to 370. The last row ends at 404, above the buttons at 420.
        /// </summary>
        private int y = 10;
        public TextBox ComPort, Baud, LongTimeout, Passkey;
        public ComboBox Duplex, Kabel, Priority, Rotation;
        public CheckBox KeyLock, StopSend;
        public Button OK = new Button();
        public Button Cancel = new Button();

        public Settings()
        {
            WB = WhiteBoard.GetInstance();
            Text = "Inställningar";
            StartPosition = FormStartPosition.Manual;
            Location = Point.Empty;
            ClientSize = new Size(800, 480);
            Font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Regular);
            ComPort = rad("ComPort", new TextBox());
            Baud = rad("Baud", new TextBox());
            Duplex = rad("Duplex", val(typeof(DuplexMode)));
            Kabel = rad("Kabel", val(typeof(TransferMode)));
            LongTimeout = rad("LongTimeout", new TextBox());
            // Only shown. OK_Click never reads this field back, so LongTimeout is not changed from
            // this form.
            LongTimeout.ReadOnly = true;
            Passkey = rad("Passkey", new TextBox());
            KeyLock = rad("KeyLock", new CheckBox());
            Priority = rad("Priority", val(typeof(PRIORITY)));
            StopSend = rad("StopSendWhenChargerDisconneced", new CheckBox());
            Rotation = rad("Rotation", val(typeof(DisplayOrientation.Orientation)));
            OK.SetBounds(430, 420, 170, 50);
            OK.Text = "OK";
            OK.Click += new EventHandler(OK_Click);
            Cancel.SetBounds(620, 420, 170, 50);
            Cancel.Text = "Avbryt";
            Cancel.Click += delegate { Hide(); };
            Controls.AddRange(new Control[] { OK, Cancel });
            // Only a close by the user is turned into a hide. Other close reasons are left alone,
            // so the form does not block shutdown.
            FormClosing += new FormClosingEventHandler(Settings_FormClosing);
        }

        /// <summary>Puts c on the next row, after its name.</summary>
        private T rad<T>(string name, T c) where T : Control
        {
            Label l = new Label();
            l.SetBounds(10, y, 330, 34);
            l.Text = name;
            c.SetBounds(350, y, 250, 34);
            Controls.AddRange(new Control[] { l, c });
            // Rows are 34 pixels tall on a 40-pixel step, which leaves a 6-pixel gap between them.
            y += 40;
            return c;
        }

        private ComboBox val(Type enumType)
        {
            ComboBox c = new ComboBox();
            c.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are the boxed enum values themselves. Settings_Load can therefore select
            // the live value directly, and OK_Click can cast SelectedItem straight back to the
            // enum.
            foreach (object o in Enum.GetValues(enumType))
                c.Items.Add(o);
            return c;
        }

        public void Settings_Load(object sender, EventArgs e)
        {
            try
            {
                ComPort.Text = WB.COM.PortName;
                Baud.Text = WB.COM.BaudRate.ToString();
                Duplex.SelectedItem = WB.COM.Duplex;
                Kabel.SelectedItem = WB.COM.Transfer;
                LongTimeout.Text = WB.COM.LongTimeout.ToString();
                Passkey.Text = WB.OutPasskey.ToString();
                KeyLock.Checked = WB.AnvändTangentlås;
                Priority.SelectedItem = WB.COM.Priority;
                StopSend.Checked = WB.COM.StopSendWhenChargerDisconneced;
                // Cleared first so a choice left over from an earlier press is not carried into
                // this one.
                Rotation.SelectedItem = null;
                Rotation.SelectedItem = DisplayOrientation.GetOrientation();
            }
            catch (Exception ex)
            {
                // A failure leaves the fields before it filled and the ones after it stale.
                WB.NotifyAboutError("Settings.Settings_Load", ex.Message);
            }
        }

        private void OK_Click(object sender, EventArgs e)
        {
            try
            {
                // Every field is converted before anything changes, so a refused OK changes nothing.
                int baud = Convert.ToInt32(Baud.Text);
                // With nothing selected, unboxing null throws. So do non-numeric text and
                // out-of-range numbers, for example Passkey "70000" passed to ToUInt16. The catch
                // then reports the error before any setting has been written.
                DuplexMode duplex = (DuplexMode)Duplex.SelectedItem;
                TransferMode kabel = (TransferMode)Kabel.SelectedItem;
                ushort passkey = Convert.ToUInt16(Passkey.Text);
                PRIORITY priority = (PRIORITY)Priority.SelectedItem;
                WB.COM.PortName = ComPort.Text;
                WB.COM.BaudRate = baud;
                WB.COM.Duplex = duplex;
                WB.COM.Transfer = kabel;
                WB.OutPasskey = passkey;
                WB.AnvändTangentlås = KeyLock.Checked;
                WB.COM.Priority = priority;
                WB.COM.StopSendWhenChargerDisconneced = StopSend.Checked;
                // Saved before the restart. If Stop or Start throws, the new values are already
                // stored and the form stays open.
                WB.P.SaveIniToXML();
                WB.COM.Stop();
                WB.COM.Start();
                Hide();
                // Reached only if the restart succeeded. With no item selected, the rotation is
                // left as it is.
                if (Rotation.SelectedItem != null)
                    DisplayOrientation.SetOrientation((DisplayOrientation.Orientation)Rotation.SelectedItem);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("Settings.OK_Click", ex.Message);
            }
        }

        /// <summary>Reused through WB.Setting, so the user's close hides it.</summary>
        private void Settings_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
