/*
 * The loaders of the gauges, graphs, product drop-downs and chambers. Like the other loaders, the
 * first pass finds the number element (BarGraphNr, IntervalLogNr, ComboBoxNr, ChamberNr,
 * ChamberTextNr), creates the control and registers it for numbers 1 to 32; the second pass copies
 * the other children in document order. Product names are shown as they are, without the
 * doubled ampersands of label texts. A bar's Img comes last, as it sizes the picture to the
 * bar's full geometry. Drop-down products are Item children (Text and Code), chamber products are
 * Product children, both numbered from position 0 in document order. Any parsing failure stops the
 * element's remaining settings and is passed to WB.NotifyAboutError.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JalnoNia
{
    public partial class Project
    {
        /// <summary>Three children R, G, B read by position.</summary>
        private Color LoadColor(XmlNode node)
        {
            // The colour is opaque (alpha 255). Values outside 0 to 255 throw OverflowException,
            // and non-numeric text throws FormatException. Fewer than three children give a null
            // node and a NullReferenceException. Any of these ends in the caller's catch.
            return Color.FromArgb(Convert.ToByte(node.ChildNodes[0].InnerXml), Convert.ToByte(node.ChildNodes[1].InnerXml), Convert.ToByte(node.ChildNodes[2].InnerXml));
        }

        /// <summary>Creates and registers the control for the element's number element, or returns null.</summary>
        private T LoadNr<T>(XmlNode node, int WinID, string nrName, Action<int, T> add) where T : class, new()
        {
            // Stays null unless the window check and a positive number element both pass; a null
            // return makes each caller return without reading any other child.
            T obj = null;
            // Window IDs outside 1 to 101, or an ID for which getWindow returns null, create no
            // control at all.
            if ((WinID >= 1 && WinID <= 101) && getWindow(WinID) != null)
                foreach (XmlNode tmpnode in node.ChildNodes)
                    if (tmpnode.Name == nrName && Convert.ToInt32(tmpnode.InnerXml) > 0)
                    {
                        // Zero or negative numbers are skipped. Non-numeric text makes
                        // Convert.ToInt32 throw into the caller's catch.
                        obj = new T();
                        // A number of 33 or more still yields the control returned below, so the
                        // caller fills in its settings, but add is not called for it.
                        if (Convert.ToInt32(tmpnode.InnerXml) <= 32)
                            add(Convert.ToInt32(tmpnode.InnerXml), obj);
                    }
            return obj;
        }

        private void LoadBarGraph(XmlNode node, int WinID)
        {
            try
            {
                // The lambda runs inside LoadNr only after getWindow(WinID) has been checked
                // there, so this second lookup finds the same window.
                CBarGraph cBar = LoadNr<CBarGraph>(node, WinID, "BarGraphNr", (nr, o) => getWindow(WinID).addBarGraph(nr, o));
                if (cBar == null)
                    return;
                // An empty string means no Img element, or one with empty text. If there are
                // several, the last one seen wins.
                string img = "";
                foreach (XmlNode tmpnode in node.ChildNodes)
                {
                    switch (tmpnode.Name)
                    {
                        case "Name": cBar.BarGraphName = tmpnode.InnerXml; break;
                        case "IndataID": cBar.IndataID = Convert.ToByte(tmpnode.InnerXml); break;
                        case "IndataPort": cBar.IndataPort = Convert.ToByte(tmpnode.InnerXml); break;
                        case "BitMin": cBar.BitMin = Convert.ToByte(tmpnode.InnerXml); break;
                        case "BitMax": cBar.BitMax = Convert.ToByte(tmpnode.InnerXml); break;
                        case "IncreasDirection":
                            // Enum.IsDefined with a string matches member names only, and is
                            // case-sensitive. Numeric text or a misspelled name leaves the
                            // direction at its current value instead of throwing.
                            if (Enum.IsDefined(typeof(IncreasDirection_t), tmpnode.InnerXml))
                                cBar.IncreasDirection = (IncreasDirection_t)Enum.Parse(typeof(IncreasDirection_t), tmpnode.InnerXml);
                            break;
                        case "Img": img = tmpnode.InnerXml; break;
                        case "BackColor": cBar.BackColor = LoadColor(tmpnode); break;
                        // startLEFT and startTOP receive the same value as Left and Top, so the
                        // starting position is still known after the control moves.
                        case "X": cBar.Left = cBar.startLEFT = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Y": cBar.Top = cBar.startTOP = Convert.ToInt32(tmpnode.InnerXml); break;
                        // MaxWidth and MaxHeight keep the full size given here, even if Width and
                        // Height change later.
                        case "Width": cBar.Width = cBar.MaxWidth = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Height": cBar.Height = cBar.MaxHeight = Convert.ToInt32(tmpnode.InnerXml); break;
                    }
                }
                // Runs after the loop so that the picture sees the final Width, Height, MaxWidth
                // and MaxHeight, whatever the element order.
                if (img != "")
                    cBar.Img = img;
            }
            catch (Exception e)
            {
                // The tag names this method, so an error report shows which kind of element
                // failed.
                WB.NotifyAboutError("Project.LoadBarGraph", e.Message);
            }
        }

        //Kurvor
        private void LoadIntervalLogg(XmlNode node, int WinID)
        {
            try
            {
                CIntervalLog cLog = LoadNr<CIntervalLog>(node, WinID, "IntervalLogNr", (nr, o) => getWindow(WinID).addIntervalLog(nr, o));
                if (cLog == null)
                    return;
                foreach (XmlNode tmpnode in node.ChildNodes)
                {
                    switch (tmpnode.Name)
                    {
                        case "IndataID": cLog.IndataID = Convert.ToByte(tmpnode.InnerXml); break;
                        case "IndataPort": cLog.IndataPort = Convert.ToByte(tmpnode.InnerXml); break;
                        case "BitMin": cLog.BitMin = Convert.ToByte(tmpnode.InnerXml); break;
                        case "BitMax": cLog.BitMax = Convert.ToByte(tmpnode.InnerXml); break;
                        // Intervall and Antal are read as Int32 with no range check, so negative
                        // values pass through unchanged.
                        case "Intervall": cLog.Intervall = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Antal": cLog.Antal = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "BackColor": cLog.BackColor = LoadColor(tmpnode); break;
                        // The element is named FrontColor but sets ForeColor. A file that uses
                        // "ForeColor" is ignored by this switch.
                        case "FrontColor": cLog.ForeColor = LoadColor(tmpnode); break;
                        case "X": cLog.Left = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Y": cLog.Top = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Width": cLog.Width = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Height": cLog.Height = Convert.ToInt32(tmpnode.InnerXml); break;
                    }
                }
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Project.LoadIntervalLogg", e.Message);
            }
        }

        private void LoadComboBox(XmlNode node, int WinID)
        {
            try
            {
                CComboBox cBox = LoadNr<CComboBox>(node, WinID, "ComboBoxNr", (nr, o) => getWindow(WinID).addComboBox(nr, o));
                if (cBox == null)
                    return;
                // pos counts only Item children, so other elements between them do not leave gaps.
                // Three Items fill positions 0, 1 and 2.
                int pos = 0;
                foreach (XmlNode tmpnode in node.ChildNodes)
                {
                    switch (tmpnode.Name)
                    {
                        case "UtdataID": cBox.UtdataID = Convert.ToByte(tmpnode.InnerXml); break;
                        case "UtdataPort": cBox.UtdataPort = Convert.ToByte(tmpnode.InnerXml); break;
                        // Only the exact text "TypeB" selects TypeB. Any other text, including
                        // "typeb" or an empty element, selects TypeA.
                        case "ChamberType": cBox.ChamberType = tmpnode.InnerXml == "TypeB" ? ChamberType.TypeB : ChamberType.TypeA; break;
                        case "MakerType":
                            if (Enum.IsDefined(typeof(MakerType), tmpnode.InnerXml))
                                cBox.MakerType = (MakerType)Enum.Parse(typeof(MakerType), tmpnode.InnerXml);
                            break;
                        case "Item":
                            // Each lookup finds the first direct child with that name. A missing
                            // Text or Code is stored as an empty string, and pos still advances.
                            XmlNode text = tmpnode.SelectSingleNode("Text"), code = tmpnode.SelectSingleNode("Code");
                            cBox.setMessage(pos, text == null ? "" : text.InnerXml);
                            cBox.setCode(pos, code == null ? "" : code.InnerXml);
                            pos++;
                            break;
                        // Convert.ToDecimal parses with the current culture. The size is then
                        // multiplied by WB.ScaleFactor: for example, 10 with a factor of 1.5 gives
                        // a 15 point font. A result of zero or less makes the Font constructor
                        // throw.
                        case "FontSize": cBox.Font = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(tmpnode.InnerXml) * WB.ScaleFactor, FontStyle.Regular); break;
                        case "BackColor": cBox.BackColor = LoadColor(tmpnode); break;
                        case "FontColor": cBox.ForeColor = LoadColor(tmpnode); break;
                        // Only the text "-1" enables the box. "1", "true" or an empty element all
                        // disable it.
                        case "Enabled": cBox.Enabled = tmpnode.InnerXml == "-1"; break;
                        case "X": cBox.Left = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Y": cBox.Top = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Width": cBox.Width = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Height": cBox.Height = Convert.ToInt32(tmpnode.InnerXml); break;
                    }
                }
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Project.LoadComboBox", e.Message);
            }
        }

        private void LoadChamber(XmlNode node, int WinID)
        {
            try
            {
                CChamber cChamber = LoadNr<CChamber>(node, WinID, "ChamberNr", (nr, o) => getWindow(WinID).addChamber(nr, o));
                if (cChamber == null)
                    return;
                foreach (XmlNode tmpnode in node.ChildNodes)
                {
                    switch (tmpnode.Name)
                    {
                        // Chamber is parsed as Int32 with no range check, and the Chamber element
                        // may come before or after the Product elements.
                        case "Chamber": cChamber.Chamber = Convert.ToInt32(tmpnode.InnerXml); break;
                        // addProduct is called once for each Product element, in document order.
                        // Empty text still adds an entry.
                        case "Product": cChamber.addProduct(tmpnode.InnerXml); break;
                        // The font is built as in LoadComboBox, scaled by WB.ScaleFactor.
                        case "FontSize": cChamber.Font = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(tmpnode.InnerXml) * WB.ScaleFactor, FontStyle.Regular); break;
                        case "BackColor": cChamber.BackColor = LoadColor(tmpnode); break;
                        case "FontColor": cChamber.ForeColor = LoadColor(tmpnode); break;
                        case "X": cChamber.Left = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Y": cChamber.Top = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Width": cChamber.Width = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Height": cChamber.Height = Convert.ToInt32(tmpnode.InnerXml); break;
                    }
                }
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Project.LoadChamber", e.Message);
            }
        }

        private void LoadChamberText(XmlNode node, int WinID)
        {
            try
            {
                CChamberText cText = LoadNr<CChamberText>(node, WinID, "ChamberTextNr", (nr, o) => getWindow(WinID).addChamberText(nr, o));
                if (cText == null)
                    return;
                foreach (XmlNode tmpnode in node.ChildNodes)
                {
                    switch (tmpnode.Name)
                    {
                        // The text control takes its own Chamber number. The code shown here does
                        // not link it to a CChamber.
                        case "Chamber": cText.Chamber = Convert.ToInt32(tmpnode.InnerXml); break;
                        // The font is built as in LoadComboBox, so the culture and scale rules
                        // there apply here too.
                        case "FontSize": cText.Font = new Font(FontFamily.GenericSansSerif, (float)Convert.ToDecimal(tmpnode.InnerXml) * WB.ScaleFactor, FontStyle.Regular); break;
                        case "BackColor": cText.BackColor = LoadColor(tmpnode); break;
                        case "FontColor": cText.ForeColor = LoadColor(tmpnode); break;
                        case "X": cText.Left = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Y": cText.Top = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Width": cText.Width = Convert.ToInt32(tmpnode.InnerXml); break;
                        case "Height": cText.Height = Convert.ToInt32(tmpnode.InnerXml); break;
                    }
                }
            }
            catch (Exception e)
            {
                // As in the other loaders, a failure leaves the control registered with the
                // settings applied before the bad element.
                WB.NotifyAboutError("Project.LoadChamberText", e.Message);
            }
        }
    }
}
