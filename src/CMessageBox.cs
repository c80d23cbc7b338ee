/*
 * The MessageBox element: a label that shows the message whose number is the value of input
 * IndataID/IndataPort, from a table of 256 messages set with setMessage; empty when unset.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CMessageBox : Label
    {
        public byte IndataID, IndataPort;
        /// <summary>
        /// With 256 entries, every byte value the input can take indexes inside the table.
        /// </summary>
        private string[] messageText = new string[256];
        private WhiteBoard WB;

        public CMessageBox()
        {
            WB = WhiteBoard.GetInstance();
            try
            {
                WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
                WB.COM.Online += new EventOnline(COM_Online);
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("MessageBox.MessageBox", e.Message);
            }
        }

        public string getMessage(int pos)
        {
            // A message that was never set shows as an empty label.
            return messageText[pos] == null ? "" : messageText[pos];
        }

        public void setMessage(int pos, string mess)
        {
            try
            {
                messageText[pos] = mess;
                // Refreshes at once, so a message set for the input's current value appears
                // without waiting for the next input event.
                WB_InChanged(null);
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("MessageBox.setMessage", e.Message);
            }
        }

        private void COM_Online(object sender, EventArgs e)
        {
            // Redraws on coming online, so the label matches the input before any input change
            // arrives.
            WB_InChanged(null);
        }

        private void WB_InChanged(bool[] nyIndataID)
        {
            // The input byte picks the message, for example value 7 shows the text set with
            // setMessage(7, ...).
            Text = getMessage(WB.getInData(IndataID, IndataPort));
        }
    }
}
