/*
 * The loaders of the value-field elements that the other Project files do not build.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JalnoNia
{
    public partial class Project
    {
        /// <summary>A ValueLabel holds the same settings as a ValueText (VTNr, Text1, Text2, BitMin...), so it is one.</summary>
        private void LoadValueLabel(XmlNode node, int WinID)
        {
            // The whole node is passed on unchanged, so the label is found through its VTNr
            // element, registered with addValueText and reported under LoadValueText's name if it
            // fails.
            LoadValueText(node, WinID);
        }

        /// <summary>
        /// Builds a CMessageBox numbered by MBNr that shows, for input IndataID/IndataPort, the Text
        /// of the Message whose Value equals it. Other elements as for a Label.
        /// </summary>
        private void LoadMessageBox(XmlNode node, int WinID)
        {
            // Stays 0 when node has no MBNr element, which makes the configuration pass below do
            // nothing.
            int MBNr = 0;
            CMessageBox MB = null;
            try
            {
                // The range test runs first, so getWindow is only asked for 1 to 101; any other
                // WinID, or a missing window, is ignored without a report.
                if ((WinID >= 1 && WinID <= 101) && getWindow(WinID) != null)
                {
                    foreach (XmlNode N in node.ChildNodes)
                    {
                        if (N.Name == "MBNr")
                        {
                            MBNr = Convert.ToInt32(N.InnerXml);
                            // Each MBNr element creates a new box, and the last one is the one
                            // configured below; a positive number outside 1 to 32 is configured
                            // but not registered.
                            MB = new CMessageBox();
                            if (MBNr >= 1 && MBNr <= 32)
                                getWindow(WinID).addMessageBox(MBNr, MB);
                        }
                    }
                    if (MBNr > 0 && MB != null)
                    {
                        foreach (XmlNode N in node.ChildNodes)
                        {
                            switch (N.Name)
                            {
                                case "IndataID":
                                    // This loader has no empty-text checks, so an empty or
                                    // above-255 byte throws and leaves every later element unset.
                                    MB.IndataID = Convert.ToByte(N.InnerXml);
                                    break;
                                case "IndataPort":
                                    MB.IndataPort = Convert.ToByte(N.InnerXml);
                                    break;
                                case "Message":
                                    // Value is read as a byte; a Message element lacking a Value
                                    // or Text child throws and ends the load.
                                    MB.setMessage(Convert.ToByte(N["Value"].InnerXml), WB.StringCompensate_SingelANDToDoubleAND(N["Text"].InnerXml));
                                    break;
                                case "FontSize":
                                    // The XML size is multiplied by WB.ScaleFactor, so 10 with a
                                    // factor of 1.5 gives 15 points, while X, Y, Width and Height
                                    // stay unscaled.
                                    MB.Font = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(N.InnerXml) * WB.ScaleFactor, FontStyle.Regular);
                                    break;
                                case "BackColor":
                                    // The three children are read by position as red, green and
                                    // blue; fewer than three throws.
                                    MB.BackColor = Color.FromArgb(Convert.ToByte(N.ChildNodes[0].InnerXml), Convert.ToByte(N.ChildNodes[1].InnerXml), Convert.ToByte(N.ChildNodes[2].InnerXml));
                                    break;
                                case "FrontColor":
                                    MB.ForeColor = Color.FromArgb(Convert.ToByte(N.ChildNodes[0].InnerXml), Convert.ToByte(N.ChildNodes[1].InnerXml), Convert.ToByte(N.ChildNodes[2].InnerXml));
                                    break;
                                case "X":
                                    MB.Left = Convert.ToInt32(N.InnerXml);
                                    break;
                                case "Y":
                                    MB.Top = Convert.ToInt32(N.InnerXml);
                                    break;
                                case "Width":
                                    MB.Width = Convert.ToInt32(N.InnerXml);
                                    break;
                                case "Height":
                                    MB.Height = Convert.ToInt32(N.InnerXml);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is not rethrown, and a box already registered keeps whatever
                // settings were applied before the failure.
                WB.NotifyAboutError("Project.LoadMessageBox", e.Message);
            }
        }
    }
}
